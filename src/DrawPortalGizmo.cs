using UnityEngine;

public class DrawPortalGizmo : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
    void OnDrawGizmos()
    {
        // Unity looks up the "Portal" icon in the Assets/Gizmos folder.
        Gizmos.DrawIcon(transform.position, "Portal");
    }
}
