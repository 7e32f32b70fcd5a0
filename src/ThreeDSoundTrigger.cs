using UnityEngine;

public class ThreeDSoundTrigger : MonoBehaviour {

	public AudioClip[] sounds;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Plays only when the source is idle, so re-entering the trigger never cuts off a clip. An
	/// empty sounds array throws.
	/// </summary>
	void OnTriggerEnter()
	{
		if(!audio.isPlaying){
			audio.clip = sounds[Random.Range(0, sounds.Length)];
			audio.Play();
		}
	}
}
