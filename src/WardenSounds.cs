using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Guarantees that the AudioSource fetched in OnEnable exists.
/// </summary>
[RequireComponent (typeof (AudioSource))]
public class WardenSounds : MonoBehaviour{

	public enum wardenType
	{
		light,
		dark
	}
	
	public AudioClip[] footstepRunClipsCarpet;		// an array of footstep sounds that will be randomly selected from.
	public AudioClip[] footstepWalkClipsCarpet;	// an array of footstep sounds that will be randomly selected from.
	public AudioClip[] footstepSprintClipsCarpet;	// an array of footstep sounds that will be randomly selected from.
	
	public AudioClip[] footstepRunClipsStone;		// an array of footstep sounds that will be randomly selected from.
	public AudioClip[] footstepWalkClipsStone;	// an array of footstep sounds that will be randomly selected from.
	public AudioClip[] footstepSprintClipsStone;	// an array of footstep sounds that will be randomly selected from.
	
	public AudioClip[] footstepRunClipsWood;		// an array of footstep sounds that will be randomly selected from.
	public AudioClip[] footstepWalkClipsWood;	// an array of footstep sounds that will be randomly selected from.
	public AudioClip[] footstepSprintClipsWood;	// an array of footstep sounds that will be randomly selected from.
	
	public wardenType WardenType;
	
	public AudioClip[] helloSoundsLight;
	public AudioClip[] whoSoundsLight;
	AudioSource audioSource;	// source where the footstep sounds wil be played from.
	
	public AudioClip[] whatSoundsLight;
	public AudioClip[] nellieSoundsLight;
	
	public AudioClip[] helloSoundsDark;
	public AudioClip[] whoSoundsDark;

	public AudioClip[] whatSoundsDark;
	public AudioClip[] nellieSoundsDark;
	
	public bool sawOpenDoor = false, wardenSpeaksALot = false;
	int lastSoundPlayed = 0;
	
	public float footstepRunInterval = 1;	// the sound will play at intervals determined by this value in seconds.
	public float footstepWalkInterval = 1;	// the sound will play at intervals determined by this value in seconds.
	public float footstepSprintInterval = 1;	// the sound will play at intervals determined by this value in seconds.
	FloorSoundProperties lastStepSoundType;
	
	float speakTimer = 0;
	
	BehaviorRunner behaviour;
	
	public float RunVolume = 1;
	public float WalkVolume = 1;
	public float SprintVolume = 1;
	
	public float speakVolume = 1;
	
	private CharacterController charController;
	
	void Start()
	{
		behaviour = gameObject.GetComponent<BehaviorRunner>();
	}
	
	void Update(){

	}
	
	/// <summary>
	/// Cached in OnEnable rather than Start so the references are ready again after the component
	/// is re-enabled.
	/// </summary>
	void OnEnable () {
		charController = GetComponent<CharacterController>();
		audioSource = GetComponent<AudioSource>();
	}
	IEnumerator DoEmitFootstepSoundToPlayer()
	{
		if (charController) {
			RaycastHit hitInfo;
			Physics.Raycast(new Ray(transform.position, Vector3.down), out hitInfo, 2);
			if (hitInfo.collider){
				FloorSoundProperties floorSound = hitInfo.collider.GetComponent<FloorSoundProperties>();
				if(floorSound)
					PlayFootstepAudioClip(floorSound);
			}
			BehaviorRunner.AIState state = gameObject.GetComponent<BehaviorRunner>().state;
			if(state == BehaviorRunner.AIState.patrolling)
				yield return new WaitForSeconds(footstepWalkInterval);
			
			if(state == BehaviorRunner.AIState.hunting)
				yield return new WaitForSeconds(footstepRunInterval);
			
		} else {
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void PlayOneFootstepSound()
	{
		if (charController) {
			RaycastHit hitInfo;
			Vector3 pos = Vector3.zero;
			if(transform.parent != null)
			{	
				pos = transform.position;
			}
			else
			{	
				pos = transform.position;
			}
			// The ray starts at a fixed height of 0.5 and reaches 2 units down, so floors below y
			// = -1.5 are never hit.
			pos.y = 0.5f;
			Physics.Raycast(new Ray(pos, Vector3.down), out hitInfo, 2);
			Debug.DrawLine(pos, pos + Vector3.down, Color.black, 5);
			if (hitInfo.collider){
				FloorSoundProperties floorSound = hitInfo.collider.GetComponent<FloorSoundProperties>();

				if(floorSound != null)
				{
					PlayFootstepAudioClip(floorSound);
					lastStepSoundType = floorSound;
				}
				else
				{
					// A floor without FloorSoundProperties reuses the last known floor type. If no
					// floor has been seen yet, that value is null and no footstep plays.
					PlayFootstepAudioClip(lastStepSoundType);
				}
			}
		}
		
	}
	void PlayFootstepAudioClip(FloorSoundProperties floorSound)
	{
		// Speech is decided per footstep, so voice lines are heard only while steps are being
		// played.
		BehaviorRunner.AIState state = behaviour.state;
		
		//Speak sometimes, if last spoken is more than for example 3 seconds ago
		if(state == BehaviorRunner.AIState.investigatingSound && Time.time - speakTimer > 3f)
		{
			PlayWardenSpeaks();
			speakTimer = Time.time;
		}
		if(state == BehaviorRunner.AIState.patrolling && sawOpenDoor)
		{
			// The door flag is cleared even when the 3-second gap blocks the line, so that line is
			// dropped rather than delayed.
			sawOpenDoor = false;
			if(Time.time - speakTimer > 3f){
				PlayNellieSound();
				speakTimer = Time.time;
			}
		}
		//Play Footstep sounds depending on floor type
		if(floorSound == null)
			return;
		if(floorSound.floorType == GlobalAIHearingParams.FloorType.carpet)
		{
			// The three alert states use the run clips and RunVolume. Every other state falls to
			// the walk branch.
			if(state == BehaviorRunner.AIState.hunting || state == BehaviorRunner.AIState.investigatingSound || state == BehaviorRunner.AIState.investigatingLastSeen)
			{
				if (footstepRunClipsCarpet.Length == 0) 
				{
					Debug.LogWarning("No footstep run clips assigned!");
					return;
				}
				// pick & play a random footstep sound from the array
				audioSource.clip = footstepRunClipsCarpet[UnityEngine.Random.Range(0, footstepRunClipsCarpet.Length)];
				// The volume is set after Play, but Unity applies volume changes to a playing
				// source, so this step still takes effect.
				audioSource.Play();
				audioSource.volume = RunVolume;
			}
			else if( state != BehaviorRunner.AIState.hunting || state != BehaviorRunner.AIState.investigatingSound || state != BehaviorRunner.AIState.investigatingLastSeen)
			{
				if (footstepWalkClipsCarpet.Length == 0) 
				{
					Debug.LogWarning("No footstep walk clips assigned!");
					return;
				}
				// pick & play a random footstep sound from the array
				audioSource.clip = footstepWalkClipsCarpet[UnityEngine.Random.Range(0, footstepWalkClipsCarpet.Length)];
				audioSource.Play();
				audioSource.volume = WalkVolume;
			}
		}
		if(floorSound.floorType == GlobalAIHearingParams.FloorType.stone)
		{
			if(state == BehaviorRunner.AIState.hunting || state == BehaviorRunner.AIState.investigatingSound || state == BehaviorRunner.AIState.investigatingLastSeen)
			{
				if (footstepRunClipsStone.Length == 0) 
				{
					Debug.LogWarning("No footstep run clips assigned!");
					return;
				}
				// pick & play a random footstep sound from the array
				audioSource.clip = footstepRunClipsStone[UnityEngine.Random.Range(0, footstepRunClipsStone.Length)];
				audioSource.Play();
				audioSource.volume = RunVolume;
			}
			else if(state != BehaviorRunner.AIState.hunting || state != BehaviorRunner.AIState.investigatingSound || state != BehaviorRunner.AIState.investigatingLastSeen)
			{
				if (footstepWalkClipsStone.Length == 0) 
				{
					Debug.LogWarning("No footstep walk clips assigned!");
					return;
				}
				// pick & play a random footstep sound from the array
				audioSource.clip = footstepWalkClipsStone[UnityEngine.Random.Range(0, footstepWalkClipsStone.Length)];
				audioSource.Play();
				audioSource.volume = WalkVolume;
			}	
		}
		if(floorSound.floorType == GlobalAIHearingParams.FloorType.wood)
		{
			if(state == BehaviorRunner.AIState.hunting || state == BehaviorRunner.AIState.investigatingSound || state == BehaviorRunner.AIState.investigatingLastSeen)
			{
				if (footstepRunClipsWood.Length == 0) 
				{
					Debug.LogWarning("No footstep run clips assigned!");
					return;
				}
				// pick & play a random footstep sound from the array
				audioSource.clip = footstepRunClipsWood[UnityEngine.Random.Range(0, footstepRunClipsWood.Length)];
				audioSource.Play();
				audioSource.volume = RunVolume;
			}
			else if(state != BehaviorRunner.AIState.hunting || state != BehaviorRunner.AIState.investigatingSound || state != BehaviorRunner.AIState.investigatingLastSeen)
			{
				if (footstepWalkClipsWood.Length == 0) 
				{
					Debug.LogWarning("No footstep walk clips assigned!");
					return;
				}
				// pick & play a random footstep sound from the array
				audioSource.clip = footstepWalkClipsWood[UnityEngine.Random.Range(0, footstepWalkClipsWood.Length)];
				audioSource.Play();
				audioSource.volume = WalkVolume;
			}	
		}
	}
	void PlayWardenSpeaks()
	{
		// A 50% chance to speak at all, unless wardenSpeaksALot forces speech.
		int chance = UnityEngine.Random.Range(0,2);
		if(wardenSpeaksALot)
		{
			chance = 0;	
		}
		if(chance == 0)
		{
			// The loop never repeats the line type played last.
			int randomNr = UnityEngine.Random.Range(1,4);
			while(randomNr == lastSoundPlayed)
				randomNr = UnityEngine.Random.Range(1,4);
			
			lastSoundPlayed = randomNr;
			
			if(randomNr == 1)
			{
				if(WardenType == wardenType.light)
				{
					if(helloSoundsLight.Length > 0)
					{
						int randomIndex = UnityEngine.Random.Range(0,helloSoundsLight.Length);
						AudioSource.PlayClipAtPoint(helloSoundsLight[randomIndex],transform.position,speakVolume);
					}
				}
				else
				{
					if(helloSoundsDark.Length > 0)
					{
						int randomIndex = UnityEngine.Random.Range(0,helloSoundsDark.Length);
						AudioSource.PlayClipAtPoint(helloSoundsDark[randomIndex],transform.position,speakVolume);
					}
				}
			}
			else if(randomNr == 2)
			{
				if(WardenType == wardenType.light)
				{
					if(whoSoundsLight.Length > 0)
					{
						int randomIndex = UnityEngine.Random.Range(0,whoSoundsLight.Length);
						AudioSource.PlayClipAtPoint(whoSoundsLight[randomIndex],transform.position,speakVolume);
					}	
				}
				else
				{
					if(whoSoundsDark.Length > 0)
					{
						int randomIndex = UnityEngine.Random.Range(0,whoSoundsDark.Length);
						AudioSource.PlayClipAtPoint(whoSoundsDark[randomIndex],transform.position,speakVolume);
					}
				}
			}
			else
			{
				if(WardenType == wardenType.light)
				{
					if(whatSoundsLight.Length > 0)
					{
						int randomIndex = UnityEngine.Random.Range(0,whatSoundsLight.Length);
						AudioSource.PlayClipAtPoint(whatSoundsLight[randomIndex],transform.position,speakVolume);
					}	
				}
				else
				{
					if(whatSoundsDark.Length > 0)
					{
						int randomIndex = UnityEngine.Random.Range(0,whatSoundsDark.Length);
						AudioSource.PlayClipAtPoint(whatSoundsDark[randomIndex],transform.position,speakVolume);
					}
				}
			}
		}
	}
	void PlayNellieSound()
	{
		// A 25% chance of a Nellie line, or always when wardenSpeaksALot is set.
		int chance = UnityEngine.Random.Range(0,4);
		if(wardenSpeaksALot)
		{
			chance = 0;	
		}
		if(chance == 0)
		{
			if(WardenType == wardenType.light)
			{
				if(nellieSoundsLight.Length > 0)
				{
					int randomIndex = UnityEngine.Random.Range(0,nellieSoundsLight.Length);
					AudioSource.PlayClipAtPoint(nellieSoundsLight[randomIndex],transform.position,speakVolume);
				}	
			}
			else
			{
				if(nellieSoundsDark.Length > 0)
				{
					int randomIndex = UnityEngine.Random.Range(0,nellieSoundsDark.Length);
					AudioSource.PlayClipAtPoint(nellieSoundsDark[randomIndex],transform.position,speakVolume);
				}
			}
		}
	}
	/// <summary>
	/// Plays a line with no chance roll, but only if the nellie, who and hello arrays for this type
	/// are all non-empty.
	/// </summary>
	public void AlwaysPlayWardenSound()
	{
		if(WardenType == wardenType.light)
		{
			if(nellieSoundsLight.Length > 0 && whoSoundsLight.Length > 0 && helloSoundsLight.Length > 0)
			{
				// 0 picks nellie, 1 picks who, 2 picks hello, each equally likely.
				int lineType = UnityEngine.Random.Range(0,3);
				
				if(lineType == 0)
				{
					int randomIndex = UnityEngine.Random.Range(0,nellieSoundsLight.Length);
					AudioSource.PlayClipAtPoint(nellieSoundsLight[randomIndex],transform.position,speakVolume);
				}
				else if(lineType == 1)
				{
					int randomIndex = UnityEngine.Random.Range(0,whoSoundsLight.Length);
					AudioSource.PlayClipAtPoint(whoSoundsLight[randomIndex],transform.position,speakVolume);
				}
				else
				{
					int randomIndex = UnityEngine.Random.Range(0,helloSoundsLight.Length);
					AudioSource.PlayClipAtPoint(helloSoundsLight[randomIndex],transform.position,speakVolume);
				}
			}
		}
		else
		{
			if(nellieSoundsDark.Length > 0 && whoSoundsDark.Length > 0 && helloSoundsDark.Length > 0)
			{
				int lineType = UnityEngine.Random.Range(0,3);
			
				if(lineType == 0)
				{
					int randomIndex = UnityEngine.Random.Range(0,nellieSoundsDark.Length);
					AudioSource.PlayClipAtPoint(nellieSoundsDark[randomIndex],transform.position,speakVolume);
				}
				else if(lineType == 1)
				{
					int randomIndex = UnityEngine.Random.Range(0,whoSoundsDark.Length);
					AudioSource.PlayClipAtPoint(whoSoundsDark[randomIndex],transform.position,speakVolume);
				}
				else
				{
					int randomIndex = UnityEngine.Random.Range(0,helloSoundsDark.Length);
					AudioSource.PlayClipAtPoint(helloSoundsDark[randomIndex],transform.position,speakVolume);
				}
			}
		}
			
	}
}
