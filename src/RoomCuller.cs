using UnityEngine;

[AddComponentMenu("Vortex Cull/Room Culler")]
public class RoomCuller : MonoBehaviour
{
	private Room currentRoom;
	
	void Update ()
	{
		Room newRoom = Room.FindCurrentRoom(transform.position);
		
		// we're not in the same room as last frame:
		if (newRoom != currentRoom)
		{
			// show new room
			if (newRoom)
				newRoom.SetCullingVisibility(true, newRoom);
			
			// hide old room
			if (currentRoom)
				currentRoom.SetCullingVisibility(false, currentRoom);
			
			// done
			currentRoom = newRoom;
		}
	}
	
	void OnDestroy ()
	{
		// hide current room
		if (currentRoom)
			currentRoom.SetCullingVisibility(false, currentRoom);
	}
}
