using UnityEngine;

public class CamEngToDan : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		// Moves the camera along the "EngToDan" path in 3 seconds, facing "DanishMenu"; each named
		// object must exist.
		iTween.MoveTo(this.gameObject, iTween.Hash ("path", iTweenPath.GetPath ("EngToDan"),
													"time", 3, 
													"looktarget", GameObject.Find("DanishMenu").transform,
													"easetype", iTween.EaseType.easeOutQuad)
						);

	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
