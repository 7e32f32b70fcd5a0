using UnityEngine;

/// <summary>
/// Tells its Portal which doorway the player last entered.
/// </summary>
public class PortalActivator : MonoBehaviour {
	public Portal portalScript;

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
		if(other.CompareTag("Player"))
		{		
			// The trigger's parent must be the doorway object that Portal compares by name.
			portalScript.thisPortal = this.transform.parent.gameObject;
		}

	}
}
