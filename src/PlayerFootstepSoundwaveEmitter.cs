/*
 * While enabled, a coroutine polls PlayerState each pass. When the player is idle it fades the
 * looping footstep audio and then stops it. When the player moves and is not looking, it raycasts
 * down for a floor with FloorSoundProperties, plays footstep audio for that floor, emits a sound
 * to wardens with a range from ComputeHearingRange, then waits the interval of the current
 * movement. Walk and sneak use looping clips started at random offsets; run stops the loop and
 * plays a random one-shot clip at the player position each step.
 */
using UnityEngine;
using System.Collections;

public class PlayerFootstepSoundwaveEmitter : MonoBehaviour
{
	public float footstepRunInterval = 0.3f;
	public float footstepWalkInterval;
	public float footstepSneakInterval;

	public AudioClip footstepsWalk;
	public AudioClip footstepsSneak;

	public AudioClip[] footstepRunClipsCarpet;
	public AudioClip[] footstepRunClipsStone;
	public AudioClip[] footstepRunClipsWood;
	public float SneakVolume = 1.0f;
	public float RunVolume = 1.0f;
	public float WalkVolume = 1.0f;
	private FloorSoundProperties currentFloor;
	private CharacterController charController;

	private void Start()
	{
		charController = GetComponent<CharacterController>();
		
		if (footstepRunClipsCarpet.Length == 0)
		{
			Debug.LogWarning("No footstep run clips assigned!");
		}
		if (!footstepsWalk)
		{
			Debug.LogWarning("No footstep walk sound assigned!");
		}
		if (!footstepsSneak)
		{
			Debug.LogWarning("No footstep sneak sound assigned!");
		}
	}

	private void OnEnable()
	{
		// The coroutine restarts on every enable; OnDisable stops the old one.
		StartCoroutine(DoEmitFootstepSoundToWardens());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private void OnDrawGizmos()
	{
		if (currentFloor)
		{
			float range = ComputeHearingRange(currentFloor.floorType);
			Gizmos.DrawWireSphere(transform.position, range);
		}
	}

	private IEnumerator DoEmitFootstepSoundToWardens()
	{
		while (enabled)
		{
			if (PlayerState.Instance.currentMovement == PlayerState.MovementState.idle)
			{
				// Idle passes wait one frame each, so from volume 1.0 the fade takes about twenty
				// frames before the clip is stopped and cleared.
				if (audio.volume > 0.05f) audio.volume -= 0.05f;
				else 
				{ 
					audio.Stop();
					audio.clip = null;
				}
			}

			// Looking suppresses steps, and without a CharacterController no steps or sounds are
			// emitted at all.
			if (charController && PlayerState.Instance.currentMovement != PlayerState.MovementState.idle && PlayerState.Instance.currentState != PlayerState.State.looking)
			{
				// Construct a ray from the current location directly below
				int groundMask = 1 << LayerMask.NameToLayer("Ground");
				
				RaycastHit hitInfo;
				Physics.Raycast(new Ray(transform.position, Vector3.down), out hitInfo, 3.0f, groundMask);

				// A missed ray leaves collider null, so that pass plays nothing and alerts no
				// warden.
				if (hitInfo.collider)
				{
					FloorSoundProperties floor = hitInfo.collider.GetComponent<FloorSoundProperties>();

					if (floor)
					{
						// Stored so OnDrawGizmos can draw the range for the last floor stepped on.
						currentFloor = floor;
						
						PlayFootstepAudioClip(floor);

						float range = ComputeHearingRange(floor.floorType);
						GlobalAIHearingParams.Instance.EmitSoundToWardens(transform.position, range);
					}
				}

				// Movement is read again before each wait, so a state change during one wait can
				// add the next state's wait in the same pass.
				if (PlayerState.Instance.currentMovement == PlayerState.MovementState.run)
				{
					yield return new WaitForSeconds(footstepRunInterval);
				}
				if (PlayerState.Instance.currentMovement == PlayerState.MovementState.walk)
				{
					yield return new WaitForSeconds(footstepWalkInterval);
				}
				if (PlayerState.Instance.currentMovement == PlayerState.MovementState.sneak)
				{
					yield return new WaitForSeconds(footstepSneakInterval);
				}
			}
			else
			{
				// Wait until next frame
				yield return new WaitForEndOfFrame();
			}
		}
	}

	private void PlayFootstepAudioClip(FloorSoundProperties floor)
	{
		float volume = 1.0f;
		volume = GlobalAIHearingParams.Instance.ApplyPlayerMovementModifier(volume, PlayerState.Instance.currentMovement);
		volume = GlobalAIHearingParams.Instance.ApplyFloorModifier(volume, floor.floorType);

		if (floor.floorType == GlobalAIHearingParams.FloorType.carpet)
		{
			// Skipped while the sneak loop is already the clip, so each step keeps the loop
			// running instead of restarting it.
			if(PlayerState.Instance.currentMovement == PlayerState.MovementState.sneak && footstepsSneak && audio.clip != footstepsSneak)
			{
				// Float Random.Range can return either end; for a 5 second clip playback starts
				// anywhere from 0 to 4 seconds.
				float randomStart = Random.Range(0, footstepsSneak.length - 1);
				
				audio.clip = footstepsSneak;
				audio.time = randomStart;
				audio.volume = SneakVolume;
				audio.Play();
				audio.loop = true;
			}

			if (PlayerState.Instance.currentMovement == PlayerState.MovementState.run && footstepRunClipsCarpet.Length > 0)
			{
				// Clearing the clip makes the next walk or sneak step start its loop fresh;
				// PlayClipAtPoint plays on a temporary source, and the int Random.Range excludes
				// the array length.
				audio.Stop();
				audio.clip = null;
				AudioSource.PlayClipAtPoint(footstepRunClipsCarpet[Random.Range(0, footstepRunClipsCarpet.Length)], transform.position, RunVolume);
			}
			
			
			if(PlayerState.Instance.currentMovement == PlayerState.MovementState.walk && footstepsWalk && audio.clip != footstepsWalk)
			{
				float randomStart = Random.Range(0, footstepsWalk.length - 1);
				
				audio.clip = footstepsWalk;
				audio.time = randomStart;
				audio.volume = WalkVolume;
				audio.Play();
				audio.loop = true;
			}
		}
		
		if (floor.floorType == GlobalAIHearingParams.FloorType.stone)
		{
			if(PlayerState.Instance.currentMovement == PlayerState.MovementState.sneak && footstepsSneak && audio.clip != footstepsSneak)
			{
				float randomStart = Random.Range(0, footstepsSneak.length - 1);
				
				audio.clip = footstepsSneak;
				audio.time = randomStart;
				audio.volume = SneakVolume;
				audio.Play();
				audio.loop = true;
			}


			if (PlayerState.Instance.currentMovement == PlayerState.MovementState.run && footstepRunClipsStone.Length > 0)
			{
				audio.Stop();
				audio.clip = null;
				AudioSource.PlayClipAtPoint(footstepRunClipsStone[Random.Range(0, footstepRunClipsStone.Length)], transform.position, RunVolume);
			}
			
			
			if(PlayerState.Instance.currentMovement == PlayerState.MovementState.walk && footstepsWalk && audio.clip != footstepsWalk)
			{
				float randomStart = Random.Range(0, footstepsWalk.length - 1);
				
				audio.clip = footstepsWalk;
				audio.time = randomStart;
				audio.volume = WalkVolume;
				audio.Play();
				audio.loop = true;
			}
		}
		
		if (floor.floorType == GlobalAIHearingParams.FloorType.wood)
		{
			if(PlayerState.Instance.currentMovement == PlayerState.MovementState.sneak && footstepsSneak && audio.clip != footstepsSneak)
			{
				float randomStart = Random.Range(0, footstepsSneak.length - 1);
				
				audio.clip = footstepsSneak;
				audio.time = randomStart;
				audio.volume = SneakVolume;
				audio.Play();
				audio.loop = true;
			}


			if (PlayerState.Instance.currentMovement == PlayerState.MovementState.run && footstepRunClipsWood.Length > 0)
			{
				audio.Stop();
				audio.clip = null;
				AudioSource.PlayClipAtPoint(footstepRunClipsWood[Random.Range(0, footstepRunClipsWood.Length)], transform.position, RunVolume);
			}
			
			
			if(PlayerState.Instance.currentMovement == PlayerState.MovementState.walk && footstepsWalk && audio.clip != footstepsWalk)
			{
				float randomStart = Random.Range(0, footstepsWalk.length - 1);
				
				audio.clip = footstepsWalk;
				audio.time = randomStart;
				audio.volume = WalkVolume;
				audio.Play();
				audio.loop = true;
			}
		}

		// A loop kept from before a stop may have faded, so it plays at its volume again.
		if (audio.clip == footstepsWalk) audio.volume = WalkVolume;
		else if (audio.clip == footstepsSneak) audio.volume = SneakVolume;
	}

	/// <summary>
	/// Example: base 8 on carpet gives 8 × 0.6 = 4.8; walking leaves 4.8, sneaking gives 0.48, idle
	/// gives 0.
	/// </summary>
	private float ComputeHearingRange(GlobalAIHearingParams.FloorType floorType)
	{
		float range = GlobalAIHearingParams.Instance.baseHearingRange;

		// apply modifiers
		range = GlobalAIHearingParams.Instance.ApplyFloorModifier(range, floorType);
		range = GlobalAIHearingParams.Instance.ApplyPlayerMovementModifier(range, PlayerState.Instance.currentMovement);

		return range;
	}
}
