/*
 * Switches the referenced SinglePortal on when a Player-tagged object or one named "Tutorial"
 * enters this trigger, and off when it leaves; activated stops repeated entries from re-enabling
 * it.
 */
using UnityEngine;

public class ActivateCurrentPortal : MonoBehaviour 
{
	
	public SinglePortal portalScript;
	
	public bool specialCollider = false;
	public bool activated = false;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(!activated)
		{
			if(other.tag == "Player" || other.name == "Tutorial")
			{
				portalScript.enabled = true;
				activated = true;
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		// When specialCollider is set, exit leaves the portal on and activated true, so later
		// entries do nothing.
		if(!specialCollider)
		{
			if(other.gameObject.CompareTag("Player") || other.name == "Tutorial")
			{
				activated = false;
				portalScript.enabled = false;
			}
		}
	}
}
