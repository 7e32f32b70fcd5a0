/*
 * Copies this transform's per-frame movement onto the main camera while follow is set.
 */
using UnityEngine;

public class FollowHandTest : MonoBehaviour
{
	public bool follow; 		
	private Vector3 lastFrame;
	
	// Use this for initialization
	void Start ()
	{	
		lastFrame = transform.position;
	}
	
	void Update()
	{
	}
	
	void LateUpdate()
	{		
		Vector3 distToMove = transform.position - lastFrame;
		
		if (follow)
		{
			Debug.Log("updating late" + Camera.main.transform.localPosition);
			Camera.main.transform.position += distToMove;
		}
		
		// Updated even when not following, so turning follow on adds no built-up movement.
		lastFrame = transform.position;
	}
}
