/*
 * On interaction, plays the locked clip unless a clip is already playing, so repeated presses
 * don't restart it, and logs every press.
 */
using UnityEngine;

public class StaticLockedDoorHandle : MonoBehaviour {
	public AudioClip lockedSound;
	
	public void OnPlayerInteract(){
		// play rasla rasla sound
		if(lockedSound && !audio.isPlaying){
			audio.clip = lockedSound;
			audio.Play();
		}
		
		Debug.Log("Rasle rasle, (door locked)");
	}
}
