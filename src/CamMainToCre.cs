using UnityEngine;

public class CamMainToCre : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		// Moves the camera along the "MainToCre" path in 3 seconds, facing "Credits"; each named
		// object must exist.
		iTween.MoveTo(this.gameObject, iTween.Hash ("path", iTweenPath.GetPath ("MainToCre"),
													"time", 3, 
													"looktarget", GameObject.Find("Credits").transform,
													"easetype", iTween.EaseType.easeOutQuad)
						);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
