using UnityEngine;

/// <summary>
/// Removes any object tagged "Warden" that enters this trigger.
/// </summary>
public class WardenDestroy : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}	
	
	void OnTriggerEnter(Collider other)
	{
	    if (other.tag == "Warden")
        {
		  print(other.tag);
		  Destroy(other.gameObject);
        }
	}
}
