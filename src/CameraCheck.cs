using UnityEngine;

/// <summary>
/// Empty behaviour; it only marks the object it is attached to.
/// </summary>
public class CameraCheck : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
