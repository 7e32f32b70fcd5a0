/*
 * Plays the player's hiding enter and exit animations chosen by enum value, crossfading them on
 * this object's Animation. For the closet, it also plays door clips on a second Animation handed
 * in through SetCurrentHidingAnimation, opening before the player's crossfade and closing after
 * it. Each call then plays a sound whose clip name matches the enum name. Start puts the six
 * hiding states on layer 10 and slows most of them to 0.8.
 */
using UnityEngine;
using System;

public class PlayerAnimationHandler : MonoBehaviour
{
	
	public enum PlayerAnimations
	{
		EnterTable,
		ExitTable,
		EnterSofa,
		ExitSofa,
		EnterCloset,
		ExitCloset,
		none
	}
	
	/// <summary>
	/// The clip's own name must equal a PlayerAnimations name to be picked by PlaySound.
	/// </summary>
	[Serializable]
	public class animationSound
	{		
		public AudioClip sound;
		public float volume=1.0f;
	}
	
	public animationSound[] sounds;

	private Animation partToAnimate;
	
	private Transform childToanimate;
	private Transform childParent;

	void Start()
	{
		// bring parts of the animation bodies on a higher layer (10) to prevent mixing up the animations

		AnimationState animState = animation["EnterCloset"];
		if(animState) 
		{
			animState.layer = 10;
			animState.speed = 0.8f;
		}
		animState = animation["ExitCloset"];
		if(animState) animState.layer = 10;
		animState = animation["EnterTable"];
		if(animState) 
		{
			animState.layer = 10;
			animState.speed = 0.8f;
		}
		animState = animation["ExitTable"];
		if(animState) animState.layer = 10;
		animState = animation["EnterSofa"];
		if(animState) 
		{
			animState.layer = 10;
			animState.speed = 0.8f;
		}
		animState = animation["ExitSofa"];
		if(animState) 
		{
			animState.layer = 10;
			animState.speed = 0.8f;
		}
		// Keeps animating even when the renderer is off screen.
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}
	
	void PlaySound(PlayerAnimations name)
	{	
		foreach (animationSound animationSound in sounds)
		{
			// The first clip named like the enum value plays; with no match, as for none, nothing
			// plays.
			if(animationSound.sound.name == name.ToString())
			{
				audio.clip = animationSound.sound;
				audio.volume = animationSound.volume;
				audio.Play();			
				break;
			}
		}
		
	}
	
	public void PlayAnimation(PlayerAnimations animationToPlay)
	{
		switch(animationToPlay)
		{
		case PlayerAnimations.EnterTable:
			animation.CrossFade("EnterTable");
			break;
		case PlayerAnimations.ExitTable:
			animation.CrossFade("ExitTable");
			break;
		case PlayerAnimations.EnterSofa:
			animation.CrossFade("EnterSofa");
			break;
		case PlayerAnimations.ExitSofa:
			animation.CrossFade("ExitSofa");
			break;
		case PlayerAnimations.EnterCloset:
			// With no hiding Animation set, or no such clip on it, only the player animates.
			if(partToAnimate != null && partToAnimate["DoorClosetOpen"] != null)
				partToAnimate.Play("DoorClosetOpen");
			animation.CrossFade("EnterCloset");
			break;
		case PlayerAnimations.ExitCloset:
			animation.CrossFade("ExitCloset");
			if(partToAnimate != null && partToAnimate["DoorClosetClose"] != null)
				partToAnimate.Play("DoorClosetClose");
			break;
		case PlayerAnimations.none:
			break;
		}
		PlaySound(animationToPlay);

	}
	
	public void SetCurrentHidingAnimation(Animation animations)
	{
		partToAnimate = animations;
	}
	
	//checks only on a very shallow basis
	public bool IsAnimationPlaying(string name)
	{
		// Reports only whether that one named state is playing.
		return animation.IsPlaying(name);
	}

}
