/*
 * Crossfades between sounds using two audio sources on this object. PlaySound starts the named
 * clip silently on the spare source. Update then raises its volume while lowering the previous
 * sound, each over its own fade time. When both fades have ended, the sources swap roles and the
 * faded one is stopped.
 */
using UnityEngine;
using System;

public class SoundManager : MonoBehaviour {
	
	[Serializable]
	public class Sound{
		public float maxVolume;
		public float fadeOutDuration;
		public float fadeInDuration;
		public AudioClip clip;
	}
	
	public Sound[] soundList;
	
	AudioSource currentlyPlaying;
	AudioSource nextSound;
	
	float previousMaxVolume;
	float currentMaxVolume;
	
	float startTime;

	float fadeInEndTime;
	float fadeOutEndTime;

	bool startFade;

	float fadeInDuration;
	float fadeOutDuration;

	Sound currentSound;
	
	// Use this for initialization
	void Start () {
		// Needs at least two AudioSource components here. The first starts as the playing source
		// and the second as the spare.
		AudioSource[] sources = GetComponents<AudioSource>();
		currentlyPlaying = sources[0];
		nextSound = sources[1];
	}
	
	// Update is called once per frame
	void Update () {
		if(startFade)
		{
			//Fade in sound
			
			if((Time.time)<fadeInEndTime){
				float elapsedTime = Time.time - startTime;

				// Example: maxVolume 0.8 and fadeIn 2 s give 0.4 after 1 s.
				nextSound.volume = currentMaxVolume * (elapsedTime/fadeInDuration);
			
			}
			else{
				nextSound.volume = currentMaxVolume;
			}
			
			//Fade out previous sound
			if((Time.time)<fadeOutEndTime){
				float elapsedTime = Time.time - startTime;
				
				// The volume falls in a straight line to zero. For example, 1.0 with a 4 s
				// fade-out gives 0.75 after 1 s.
				currentlyPlaying.volume = previousMaxVolume - previousMaxVolume*(elapsedTime/fadeOutDuration);
				
			}
			
			if((Time.time)>fadeInEndTime && (Time.time)>fadeOutEndTime){

				startFade = false;	//Fade done, stop routine

				AudioSource temp = currentlyPlaying;
				currentlyPlaying = nextSound;
				nextSound = temp;
				nextSound.Stop();
			}
		}
	}
	
	public void PlaySound(string sound)
	{
		//Hitta rätt ljud
		foreach(Sound s in soundList)
		{
			// Sounds are matched by clip name and the first match wins. An unknown name changes
			// nothing.
			if(s.clip.name == sound)
			{
				startTime = Time.time;
				
				// On the first call there is no previous sound, so fadeOutEndTime stays 0 and the
				// fade-out branch in Update is skipped.
				if(currentSound != null)
				{
					fadeOutEndTime = startTime + currentSound.fadeOutDuration;
					fadeOutDuration = currentSound.fadeOutDuration;
					previousMaxVolume = currentSound.maxVolume;
				}
				
				currentSound = s;
				fadeInEndTime = startTime + currentSound.fadeInDuration;
				fadeInDuration = currentSound.fadeInDuration;
				currentMaxVolume = currentSound.maxVolume;
				
				nextSound.clip = currentSound.clip;
				nextSound.volume = 0;
				nextSound.Play();

				startFade = true;	//Start fade fade-stuff in Update()

				
				return;
			}
		}
	}
	
}
