/*
 * Crossfades between the first two AudioSource components on this object whenever PlayerState's
 * current state changes. Start plays the first at full volume and keeps the second silent. On a
 * change, Update loads the matching clip and fade length into the silent source, ramps the two
 * volumes in opposite directions and, when the fade ends, swaps their roles and stops the old one.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource), typeof(AudioSource))]
public class AdaptiveSound : MonoBehaviour {

	[System.Serializable]
	public class StateSound
	{
		public PlayerState.State state;
		public AudioClip sound;
		public float duration;
	}

	public AudioClip state1;
	public AudioClip state2;
	public float duration;
	public StateSound[] stateSounds;

	private AudioSource currentlyPlaying;
	private AudioSource nextAudio;
	private bool startFade = false;
	private float startTime;
	private float endTime;
	private PlayerState.State currentstate;

	void Start()
	{
		AudioSource[] sources = GetComponents<AudioSource> ();
		currentlyPlaying = sources [0];
		nextAudio = sources [1];
		currentstate = PlayerState.Instance.currentState;

		currentlyPlaying.volume = 1.0f;
		nextAudio.volume = 0.0f;
		currentlyPlaying.Play ();
	}

	void Update () {
		if (PlayerState.Instance.currentState != currentstate) 
		{
			currentstate = PlayerState.Instance.currentState;
			startTime = Time.time;

			// Must run before endTime is computed, because it replaces duration with the matching
			// entry's value; with no matching entry, the previous clip and duration are kept.
			PlayOnStateChange(currentstate);
			endTime = startTime + duration;
			nextAudio.volume = 0.0f;
			nextAudio.Play ();
			startFade = true;
		}

		if (startFade) 
		{
		
			if(Time.time < endTime)
			{
				// With duration 2 and 0.5 seconds elapsed, t is 0.25, so the old source plays at
				// 0.75 and the new one at 0.25.
				float t = (Time.time - startTime)/duration;

				currentlyPlaying.volume = 1.0f - t;
				nextAudio.volume = t;
			}
			else
			{
				startFade = false;
				nextAudio.volume = 1.0f;
				// After the swap, currentlyPlaying names the audible source again.
				AudioSource temp = currentlyPlaying;
				currentlyPlaying = nextAudio;
				nextAudio = temp;

				nextAudio.Stop();
			}
		}
	}

	void PlayOnStateChange(PlayerState.State state)
	{
		foreach(StateSound stateSound in stateSounds)
		{
			if(stateSound.state == state)
			{
				nextAudio.clip = stateSound.sound;
				duration = stateSound.duration;
				break;
			}
		}
	}
}
