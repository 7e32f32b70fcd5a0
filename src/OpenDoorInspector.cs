/*
 * Every checkInterval seconds, checks the doors of the room the warden stands in. When it sees an
 * open door ahead, it reports a sighting just beyond that door and stops checking. ReactOnOpenDoor
 * adds the room to AIPatrol.roomsBeingChecked, sets WardenSounds.sawOpenDoor and disables the
 * component. Enabling the component again removes that room and restarts the loop.
 */
using UnityEngine;
using System.Collections;

public class OpenDoorInspector : MonoBehaviour {
    private int layerMask;
    Transform eyes;

    Room roomWeWereIn;

    public float checkInterval = 0.5f;

	void OnEnable() {
        // roomWeWereIn is set only by ReactOnOpenDoor, so nothing is removed on the first enable.
        if(roomWeWereIn)
            GetComponent<AIPatrol>().roomsBeingChecked.Remove(roomWeWereIn);
		StartCoroutine(CheckRoomDoors());
	}

    // Awake, not Start: OnEnable runs the first check before Start.
    void Awake()
    {
        eyes = GetComponent<WardenVision>().eyes;
        layerMask |= 1 << LayerMask.NameToLayer("Default");
        layerMask |= 1 << LayerMask.NameToLayer("Collides with Wardens");
        layerMask |= 1 << LayerMask.NameToLayer("Ground");
        layerMask |= 1 << LayerMask.NameToLayer("Obstacles");
        layerMask |= 1 << LayerMask.NameToLayer("Doors");
        layerMask |= 1 << LayerMask.NameToLayer("Warden Door Observation");
    }

    IEnumerator CheckRoomDoors() {
		while(enabled) {
			InvestigateOpenDoors();
            yield return new WaitForSeconds(checkInterval);
		}
	}

	void InvestigateOpenDoors() {
        Room currentRoom = Room.FindCurrentRoom(transform.position);
        if (!currentRoom)
        {
            Debug.LogWarning("Warden does not know what room he is in!");
            return;
        }
        RaycastHit hit = new RaycastHit();
		foreach (DoorHandle door in currentRoom.doorHandles) {
			if (door.state == DoorHandle.State.open) {
                Vector3 dir;
                bool didHit = false;
                Vector3 eyesPos = eyes.position;
                Vector3 doorPos = door.transform.parent.position;
                doorPos.y = eyesPos.y;
                dir = doorPos - eyesPos; 
                // The ray aims at the door's parent at eye height and is stretched by half again,
                // so it can reach a little past that point. It is cast only when the point is
                // ahead of the warden.
                dir *= 1.5f;
                if (Vector3.Dot(transform.forward, dir) > 0)
                {
                    didHit = Physics.Raycast(eyesPos, dir, out hit, dir.magnitude, layerMask);
                    Debug.DrawLine(eyesPos, eyesPos + dir, Color.red, checkInterval);
                }
                // The door counts as seen only when the first hit is on the Doors or Warden Door
                // Observation layer. A hit on any other layer in the mask blocks the view.
                bool didHitOurDoor = didHit && (hit.collider.gameObject.layer == LayerMask.NameToLayer("Warden Door Observation")
                        || hit.collider.gameObject.layer == LayerMask.NameToLayer("Doors"));
                 

                didHit = false;
                // A second ray, stretched the same way, aims at the Warden Door Collider child of
                // the door's third-level ancestor, the assembly that ReactOnOpenDoor also uses.
                Vector3 colPos = door.transform.parent.parent.parent.FindChild("Warden Door Collider").position;
                colPos.y = eyesPos.y;
                dir = colPos - eyesPos;
                dir *= 1.5f;
                if (Vector3.Dot(transform.forward, dir) > 0)
                {
                    didHit = Physics.Raycast(eyesPos, dir, out hit, dir.magnitude, layerMask);
                    Debug.DrawLine(eyesPos, eyesPos + dir, Color.cyan, checkInterval);
                }
                bool didHitOtherDoor =  didHit && (hit.collider.gameObject.layer == LayerMask.NameToLayer("Warden Door Observation")
                        || hit.collider.gameObject.layer == LayerMask.NameToLayer("Doors"));

                // The first open door seen by either ray ends the scan, so the remaining doors
                // wait for a later check.
                if (didHitOurDoor || didHitOtherDoor) {
					ReactOnOpenDoor(door, currentRoom);
					return;
				}
			}
		}
	}

	void ReactOnOpenDoor(DoorHandle door, Room currentRoom) {
		Transform t = door.transform.parent.parent.parent;
        Vector3 pos = t.position;
        pos.y = GetComponent<WardenVision>().eyes.position.y;
        
        // The sighting is placed 1.5 units from the assembly's center along its forward axis:
        // forward when the current room is roomNegativeZ, backward otherwise.
        if (currentRoom == door.roomNegativeZ) {	
			GetComponent<WardenVision>().PlayerSightedAt(pos + 1.5f * t.forward.normalized);
		} else {
			GetComponent<WardenVision>().PlayerSightedAt(pos - 1.5f * t.forward.normalized);
		}
		roomWeWereIn = currentRoom;
        GetComponent<AIPatrol>().roomsBeingChecked.Add(roomWeWereIn);
        GetComponent<WardenSounds>().sawOpenDoor = true;
		enabled = false;
	}
}
