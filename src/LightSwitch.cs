/*
 * On interaction, toggles the lights of its room and plays an on or off clip matching the room's
 * state after the toggle. isLit reports false when no room is set.
 */
using UnityEngine;

public class LightSwitch : MonoBehaviour {
	
	public Room room;
	public Light[] lights;
	
	public AudioClip[] switchOnSound;
	public AudioClip[] switchOffSound;
	
	public float switchOnVolume=1f;
    public float switchOffVolume=1f;
	
	public bool isLit{
		get{
			if(room){
				return room.IsLit();
			}else{
				return false;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		if(switchOnSound.Length==0 || switchOffSound.Length == 0)
			Debug.LogWarning("not all light switch sound clips are assigned");
	}
	
	public void OnPlayerInteract(){
		room.ToggleLights();
		PlaySound(room.IsLit());
	}
	
	void PlaySound(bool isLit){
		// Both clip arrays must be non-empty, or the switch stays silent, as Start warns.
		if(switchOnSound.Length>0 && switchOffSound.Length > 0){
			if(isLit){
				audio.clip = switchOnSound[Random.Range(0,switchOnSound.Length)];
				audio.volume = switchOnVolume;
				audio.Play();
			}else{
				audio.clip = switchOffSound[Random.Range(0,switchOffSound.Length)];
				audio.volume = switchOffVolume;
				audio.Play();
			}
		}
	}
}
