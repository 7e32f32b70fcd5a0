using UnityEngine;

public class CamMainToCon : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		// Moves the camera along the "MainToCon" path in 3 seconds, facing "Controls"; each named
		// object must exist.
		iTween.MoveTo(this.gameObject, iTween.Hash ("path", iTweenPath.GetPath ("MainToCon"),
													"time", 3, 
													"looktarget", GameObject.Find("Controls").transform,
													"easetype", iTween.EaseType.easeOutQuad)
						);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
