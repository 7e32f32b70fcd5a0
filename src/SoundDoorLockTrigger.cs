/*
 * When the player enters this trigger, it destroys each Door-tagged object named DoorTile whose
 * local x position rounds to -33.
 */
using UnityEngine;

public class SoundDoorLockTrigger : MonoBehaviour {
	
	public GameObject staticDoor;
	
	void OnTriggerEnter(Collider other) {
		if(other.tag == "Player")
		{
			GameObject[] doors = GameObject.FindGameObjectsWithTag("Door");
			
			foreach (GameObject door in doors) {
				if(door.name == "DoorTile")
				{
					if(Mathf.Round(door.transform.localPosition.x) == -33)
					{
						Destroy(door);
					}
				}
			}
		}
	}	
}
