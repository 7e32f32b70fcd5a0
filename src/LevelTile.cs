/*
 * Runs in the editor too and gives the tile its Room's floor sound type, floor material and
 * wallpaper. The Room property searches upward from the parent for a Room tag, and
 * RefreshMaterials applies the values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelTile : MonoBehaviour {
	public GameObject prefab;
	[HideInInspector]
	public GameObject tileInstance;
	[HideInInspector]
	public GameObject currentPrefab;
	public Material[] wallMaterials;
	
	public Room Room {
		get {
			Transform room = TileHelper.FindTagFromTransform("Room", transform.parent);
			if(!room)
				return null;
			
			Room r = room.GetComponent<Room>();
			return r;
		}
	}
	
	static Transform FindWallObject (Transform node) {
		for(int i = 0; i < node.childCount; i++)
		{
			Transform child = node.GetChild(i);
			// Only direct children are searched, and the first one ending in _Wall is used.
			if(child.name.EndsWith("_Wall"))
			{
				return child;
			}
		}
		return null;
	}
	
	public void RefreshMaterials () {
		Room room = Room;
		if(room)
		{
			
			FloorSoundProperties floorProperties = transform.GetComponentInChildren<FloorSoundProperties>();
			// With no FloorSoundProperties, the wall is left unchanged as well.
			if(!floorProperties)	
				return;
			floorProperties.floorType = room.floorSoundType;
				
			if(room.floorMaterial && room.floorMaterial != floorProperties.renderer.sharedMaterial)
				floorProperties.renderer.sharedMaterial = room.floorMaterial;
			
			Transform wall = FindWallObject(tileInstance.transform);
			// An index outside wallMaterials, such as -1, leaves the wall's material as it is.
			if(wall && room.wallpaperIndex >= 0 && room.wallpaperIndex < wallMaterials.Length)
			{
				wall.renderer.sharedMaterial = wallMaterials[room.wallpaperIndex];
			}
		}
	}
}
