/*
 * Plays a door opening or closing clip on this object's audio source. PlayDoorSounds chooses the
 * opening or closing array, and DoorSound picks one clip from that array by the actor and starts
 * it.
 */
using UnityEngine;

public class DoorSounds : MonoBehaviour {

public enum WhoisOpeningTheDoor
{
	player,
	warden,
	warden1,
}
public enum DoorEvent
{
	open,
	close
}
public WhoisOpeningTheDoor whoisopeningthedoor;
public DoorEvent doorEvent;
	
public AudioClip[] doorOpeningSounds = new AudioClip[3];
public AudioClip[] doorClosingSounds = new AudioClip[3];
	
	// Use this for initialization
	void Start () {
		whoisopeningthedoor = WhoisOpeningTheDoor.player;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	public void PlayDoorSounds(DoorEvent doorEvent, WhoisOpeningTheDoor actor )
	{
		switch(doorEvent)
		{
			case DoorEvent.open:
				DoorSound(doorOpeningSounds, actor);
				break;
			case DoorEvent.close:
				DoorSound(doorClosingSounds, actor);
				break;
		}
	}
	
	/// <summary>
	/// The actor picks the slot: 0 for player, 1 for warden and 2 for warden1. Each array needs
	/// three clips in that order.
	/// </summary>
	public void DoorSound (AudioClip[] doorSound, WhoisOpeningTheDoor state)
	{
		switch (state)
		{
			case WhoisOpeningTheDoor.player:
				audio.clip = doorSound[0];
				break;
			case WhoisOpeningTheDoor.warden:
				audio.clip = doorSound[1];
				break;
			case WhoisOpeningTheDoor.warden1:
				audio.clip = doorSound[2];
				break;
		}
		audio.Play();
	}
}
