using UnityEngine;
	
/// <summary>
/// Holds a speed and a direction for the inspector only. Nothing here moves the object.
/// </summary>
public class MovingTest : MonoBehaviour 
{
	public float speed = 1.0f;
	public Vector3 direction = new Vector3(0,0,0);

	// Use this for initialization
	void Start () 
	{
	
	}
	
}
