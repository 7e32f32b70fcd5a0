/*
 * Switches a sound on or off when the player enters the trigger. If the first audio source is
 * playing, every source on this object is faded to silence and stopped. Otherwise all sources
 * start and fade up to the first source's starting volume. Update runs the active fade from
 * startTime to endTime.
 */
using UnityEngine;

public class SoundTrigger : MonoBehaviour {
	
	public float fadeInDuration;
	public float fadeOutDuration;
	
	bool fadeOut;
	bool fadeIn;
		
	float startTime;
	float endTime;
	
	float maxVolume = 1;
	
	AudioSource[] audiosources;
	
	// Use this for initialization
	void Start () {
		audiosources = GetComponents<AudioSource>();
		maxVolume = audio.volume;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(fadeIn)
		{
			if((Time.time)<endTime){
				float elapsedTime = Time.time - startTime;
				float tmpVolume = maxVolume*(elapsedTime/fadeInDuration);
				
				foreach(AudioSource source in audiosources)
					source.volume = tmpVolume;
			}
			else
			{
				foreach(AudioSource source in audiosources)
					source.volume = maxVolume;
				fadeIn = false;
			}
		}
		if(fadeOut)
		{
			if((Time.time)<endTime){
				float elapsedTime = Time.time - startTime;
				float tmpVolume = maxVolume*(elapsedTime/fadeOutDuration);
				
				
				foreach(AudioSource source in audiosources)
					source.volume = maxVolume - tmpVolume;
			}
			else
			{
				foreach(AudioSource source in audiosources)
				{
					source.volume = 0;
					source.Stop();
				}
				fadeOut = false;
			}
		}
		
	}
	
	void OnTriggerEnter(Collider other)
	{
		// A new entry is ignored while either fade is still running, so a fade in and a fade out
		// never overlap.
		if(other.gameObject.tag == "Player" && !fadeIn && !fadeOut)
		{
			startTime = Time.time;
			
			if(audio.isPlaying)
			{
				fadeOut = true;
				endTime = startTime + fadeOutDuration;
			}
			else
			{
				fadeIn = true;
				endTime = startTime + fadeInDuration;
				foreach(AudioSource source in audiosources)
					source.Play();
			}
				
		}
	}
	
}
