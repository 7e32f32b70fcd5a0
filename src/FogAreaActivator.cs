/*
 * Each frame casts a ray straight down from the player and switches the player's FogChanger by the
 * name of the collider hit. One balcony area enables it for the main camera, the other enables it
 * in portal-camera mode, and anything else disables it along with the global fog scripts.
 */
using UnityEngine;
using System.Collections;

public class FogAreaActivator : MonoBehaviour {

	public GameObject balconyArea;
	public GameObject balconyArea_fromPortal;
	public bool isForPortalUse = false;
	public float speed= 200f;
	
	RaycastHit hit;
	Vector3 down;
	private bool isFirstTime = true;
	
	FogChanger fogChangerScript;
	Transform mainPlayerTFM;
	VortexEffect vortexEffectScript;
	// Use this for initialization
	void Start () 
	{
		GameObject mainPlayer = GameObject.FindGameObjectWithTag ("Player");
		if(mainPlayer){
			mainPlayerTFM = mainPlayer.transform;
			fogChangerScript = mainPlayerTFM.gameObject.GetComponent<FogChanger>();
			// The down direction is computed once, from the player's orientation at Start.
			down = mainPlayerTFM.TransformDirection (Vector3.down);
		}
		
		Camera main = Camera.main;
		if(main){
			vortexEffectScript = main.gameObject.GetComponent<VortexEffect>();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{		
		EnableBalconyArea();
	}
	
	void LateUpdate ()
	{
		
		if(isForPortalUse && isFirstTime){
			
			
			isFirstTime = false;	
			
		}
		
	}
	
	
	
	public void EnableBalconyArea()
	{
		if(!mainPlayerTFM){
			return;
		}
				
		if(!Physics.Raycast (mainPlayerTFM.position, down, out hit)){
			return;
		}
		
		if(balconyArea != null && balconyArea_fromPortal != null)
		{	
			if(hit.collider.name == balconyArea.name)
			{
				fogChangerScript.enabled = true;
				isForPortalUse = false;
				fogChangerScript.isForPortalCameraUse = false;
			}
			else if(hit.collider.name == balconyArea_fromPortal.name)
			{
				// The flag is set before enabling, so FogChanger.OnEnable, which reads it, looks
				// up the portal camera.
				isForPortalUse = true;
				fogChangerScript.isForPortalCameraUse = true;
				fogChangerScript.enabled = true;
			}
			
			else
			{
				if(fogChangerScript.enabled)
				{
					fogChangerScript.DisableGlobalFogScripts();						
				}
				fogChangerScript.enabled = false;	
			}
		}	
		
	}
		
	/// <summary>
	/// Each call applies one frame's step to the vortex angle and ends; fade-out moves five times
	/// faster than fade-in.
	/// </summary>
	public IEnumerator StartFadeInVortexEffect()
	{
		if(vortexEffectScript.angle <= 50)
			vortexEffectScript.angle += Time.deltaTime * speed;
		
		yield return null;
		
	}
	
	public IEnumerator StartFadeOutVortexEffect()
	{
			if(vortexEffectScript.angle > 0)
				vortexEffectScript.angle -= Time.deltaTime * 5f * speed;
		
		yield return null;
	}
	
	
	
	
	
}
