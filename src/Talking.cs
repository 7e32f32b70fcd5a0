/*
 * Holds talking clips and a canTalk flag; Start and Update do nothing.
 */
using UnityEngine;

public class Talking : MonoBehaviour
{
	public AudioClip[] talkingEvent;
	public bool canTalk = false;
	private AudioSource playerAudioSource;

	void Start ()
	{
	}
	
	void Update () {
		
	}
}
