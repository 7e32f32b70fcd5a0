using UnityEngine;

public class FollowHandTest : MonoBehaviour
{
	public bool follow; 		
	private Transform lastFrame;
	
	// Use this for initialization
	void Start ()
	{	
		// Transform is a reference, so lastFrame is always this same transform, and the world and
		// local positions get compared.
		lastFrame = transform;
	}
	
	void Update()
	{
	}
	
	void LateUpdate()
	{		
		Vector3 distToMove = transform.localPosition - lastFrame.position;
		
		if (follow)
		{
			Debug.Log("updating late" + Camera.main.transform.localPosition);
			Camera.main.transform.position += distToMove;
		}
		
		lastFrame = transform;
	}
}
