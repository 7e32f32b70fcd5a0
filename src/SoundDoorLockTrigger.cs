using UnityEngine;

public class SoundDoorLockTrigger : MonoBehaviour {
	
	public GameObject staticDoor;
	
	void OnTriggerEnter(Collider other) {
		if(other.tag == "Player")
		{
			// Removes every Door-tagged object named DoorTile whose local x rounds to -33.
			GameObject[] grav = GameObject.FindGameObjectsWithTag("Door");
			
			foreach (GameObject doors in grav) {
				if(doors.name == "DoorTile")
				{
					if(Mathf.Round(doors.transform.localPosition.x) == -33)
					{
						Destroy(doors);
					}
				}
			}
		}
	}	
}
