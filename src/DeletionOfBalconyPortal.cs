using UnityEngine;

public class DeletionOfBalconyPortal : MonoBehaviour {

	GameObject destroyPortal;
	
	GameObject balconyPortal;
	
	// Use this for initialization
	void Start () 
	{
		destroyPortal = GameObject.FindGameObjectWithTag("DestroyBalconyPortal");
		balconyPortal = GameObject.FindGameObjectWithTag("BalconyPortal");
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Once the marker object is destroyed, the balcony portal is destroyed too.
		if(destroyPortal == null)
		{
			Destroy(balconyPortal);
		}
	}
}
