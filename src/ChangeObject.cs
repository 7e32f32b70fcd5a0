using UnityEngine;


/// <summary>
/// Replaces objChanged with a prefab at the same position while the player is in the trigger and
/// the object is outside the camera view.
/// </summary>
public class ChangeObject : MonoBehaviour 
{	
	public GameObject objChanged;		//the object this script is attached to
	public GameObject prefab;			//prefab that will replace another game object
	private GameObject mainCamera;
	private GameObject player;
	
	void Start () 
	{
		mainCamera = GameObject.FindWithTag("MainCamera");
		if(!mainCamera)
			Debug.Log("main camera not found");
		player = GameObject.FindWithTag("Player");
	}

	// Update is called once per frame
	void Update () 
	{

	}

	void OnTriggerStay(Collider other)
	{
		Debug.Log(objChanged);
		if(objChanged != null && other.name == player.name && objChanged.renderer.IsVisibleFrom(mainCamera.camera) == false)
		{
			Vector3 pos = objChanged.transform.position;
			// objChanged becomes null after destruction, so the swap happens only once.
			Destroy(objChanged);
			Instantiate(prefab, pos, Quaternion.identity);
		}
	}
}

public static class RendererExtensions
{
	/// <summary>
	/// Checks the renderer's bounding box against the view frustum; occlusion is not considered.
	/// </summary>
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera) {
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
	}
}
