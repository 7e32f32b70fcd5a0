/*
 * On Awake, unless turned off for this instance or globally, all child mesh filters are merged in
 * world space into one new static child mesh. The sources are then optionally stripped of their
 * filters and renderers, or destroyed.
 */
using System.Linq;
using UnityEngine;

public class MeshCombiner : MonoBehaviour
{
	public enum Destoy { Nothing, FiltersAndRenderers, GameObjects }
	
	public bool combine = true;
	public string meshName;
	public Material material;
	public Destoy destroy = Destoy.FiltersAndRenderers;
	public bool castShadows = true;
	
	GameObject meshObject;
	
	/// <summary>
	/// Static, so setting it before objects awake turns combining off for every instance.
	/// </summary>
	public static bool combiningEnabled = true;
	
	void Awake()
	{
		if (!combine || !combiningEnabled) return;
		
		meshObject = CreateMeshObject(meshName, material);
		CombineMeshes();
	}
	
	void CombineMeshes()
	{
		// The new mesh object is still inactive here, and GetComponentsInChildren skips inactive
		// objects by default, so it is not merged into itself.
		var meshFilters = GetComponentsInChildren<MeshFilter>();
		
		var combine = new CombineInstance[meshFilters.Length];
		
		for (int i = 0; i < meshFilters.Length; i++)
		{
			combine[i].mesh = meshFilters[i].sharedMesh;
			// Bakes each part's world placement into the vertices.
			combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
		}
		
		var meshFilter = meshObject.GetComponent<MeshFilter>();
		meshFilter.mesh = new Mesh();
		meshFilter.mesh.CombineMeshes(combine);
		meshObject.active = true;
		
		switch (destroy)
		{
		case Destoy.FiltersAndRenderers:
			var gameObjectsToBeDestroyed = from m in meshFilters select m.gameObject; 
			foreach (var gameObject in gameObjectsToBeDestroyed)
			{
				Destroy(gameObject.GetComponent<MeshFilter>());
				Destroy(gameObject.GetComponent<MeshRenderer>());
			}
			break;
		case Destoy.GameObjects:
			gameObjectsToBeDestroyed = from m in meshFilters select m.gameObject; 
			foreach (var gameObject in gameObjectsToBeDestroyed)
			{
				Destroy(gameObject);
			}
			break;
		}
	}
	
	GameObject CreateMeshObject(string name, Material material)
	{
		var meshObject = new GameObject(name, new System.Type[] { typeof(MeshFilter), typeof(MeshRenderer) });
		var meshRenderer = meshObject.GetComponent<MeshRenderer>();
		meshRenderer.material = material;
		meshRenderer.castShadows = castShadows;
		
		meshObject.transform.parent = transform;
		// Kept inactive until the merged mesh exists, and kept out of the child search above.
		meshObject.active = false;
		meshObject.isStatic = true;
		
		return meshObject;
	}
}
