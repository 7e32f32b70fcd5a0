using UnityEngine;

public class CamCreToMain : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		// Moves the camera along the "CreToMain" path in 3 seconds, facing "EnglishMenu"; each
		// named object must exist.
		iTween.MoveTo(this.gameObject, iTween.Hash ("path", iTweenPath.GetPath ("CreToMain"),
													"time", 3, 
													"looktarget", GameObject.Find("EnglishMenu").transform,
													"easetype", iTween.EaseType.easeOutQuad)
						);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
