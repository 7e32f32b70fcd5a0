/*
 * Blends between near scene fog and distant global fog as the player looks out from the house. Two
 * values pick which fades run: the dot product of the outdoor object's forward with the main
 * camera's forward, and the player's distance to the house object. BlendingBetweenFogs runs every
 * frame and starts coroutines that each apply one small step and finish, so the fades advance
 * frame by frame. In portal mode, set before enabling, OnEnable caches the portal camera's
 * components, and each frame the main camera's global fog settings are copied onto them.
 */
using UnityEngine;
using System.Collections;

public class FogChanger : MonoBehaviour {
	
	public GameObject house;
	public GameObject outdoor;
	
	public GameObject house_portal;
	public GameObject outdoor_portal;
	
	public float dotThreshold;
	
	
	
	public float distanceFromBalcony;
	
	public float bias;
	
	
	public float dotProductOutdoor;
	
	public float speed = 0.0001f;
	public float globalFogSpeed = 0.01f;
	public float sceneFogValue = 0.04f;
	
	public Color fogColor = new Color(0,0,0,00);
	
	GameObject mainPlayer;
	GlobalFog [] globalFogScript;
	GlobalFog [] globalFogScript_portalCamera;
	CameraRenderSetting cameraRenderSetting;
	CameraRenderSetting cameraRenderSetting_portalCamera;
	Transform mainPlayerTFM;
	public GameObject outdoor_curr;
	public GameObject house_curr;
	public GameObject curr_camera;
	
	public bool isForPortalCameraUse = false;
	
	
	// Use this for initialization
	void Start () 
	{
	
		// Index 1 is used below, so the main camera needs at least two GlobalFog components; the
		// portal loop also reads this array at each of the portal camera's indices.
		globalFogScript =  Camera.main.gameObject.GetComponents<GlobalFog>();
		
		cameraRenderSetting = Camera.main.gameObject.GetComponent<CameraRenderSetting>();
		cameraRenderSetting.defaultFogDensity = 0.04f;
		cameraRenderSetting.defaultFogColor = fogColor;
		mainPlayerTFM = GameObject.FindGameObjectWithTag("Player").transform;
		
	}
	
	void OnEnable()
	{
		if(isForPortalCameraUse)
		{
			curr_camera = GameObject.FindGameObjectWithTag("PortalCamera");
			outdoor_curr = outdoor_portal;
			house_curr = house_portal;
			if(cameraRenderSetting_portalCamera == null) cameraRenderSetting_portalCamera = GameObject.FindGameObjectWithTag ("PortalCamera").GetComponent<CameraRenderSetting>();
			globalFogScript_portalCamera = GameObject.FindGameObjectWithTag("PortalCamera").GetComponents<GlobalFog>();
			
		
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		BlendingBetweenFogs();	
	}
	
	public void BlendingBetweenFogs()
	{
		if(!isForPortalCameraUse){
			curr_camera = Camera.main.gameObject;
			outdoor_curr = outdoor;
			house_curr = house;
		}
			
		if(outdoor != null)
		{
			// 1 means the camera faces the same way as the outdoor marker.
			dotProductOutdoor = Vector3.Dot(outdoor_curr.transform.forward, Camera.main.transform.forward);	
			distanceFromBalcony = Vector3.Distance(house_curr.transform.position, mainPlayerTFM.position);
		
			if(isForPortalCameraUse)
			{
				globalFogScript[1].startDistance = distanceFromBalcony + 70f;	
			}
			else
			{
				globalFogScript[1].startDistance = distanceFromBalcony + 50f;
			}
		
			// The 0.02 gap is a dead band: with dotThreshold 0.5, a dot of 0.51 fades global fog
			// in, 0.47 fades it out beyond 13 units, and 0.49 changes nothing.
			if(dotProductOutdoor > dotThreshold)
			{
				// Scene fog clears near the balcony (main camera only), or when facing strongly
				// outward within 13 units.
				if((distanceFromBalcony < 10.0f && !isForPortalCameraUse) || (dotProductOutdoor > 0.73f && distanceFromBalcony < 13) )
				{
					StartCoroutine("StartFadeOutSceneFog");			
				}
				
				else
				{
					StartCoroutine("StartFadeInSceneFog");
				}

				StartCoroutine("StartFadeInGlobalFog");		
			}
			
			else if(dotProductOutdoor < (dotThreshold-0.02f))
			{
				if(distanceFromBalcony > 5.0f)
				{
					StartCoroutine("StartFadeInSceneFog");
				}
				
				if(distanceFromBalcony > 13.0f)
				{
					StartCoroutine("StartFadeOutGlobalFog");
				}
			}
		
			
		}
		
		if(cameraRenderSetting_portalCamera != null)
		{
			// The portal camera's own default fog is switched off every frame.
			cameraRenderSetting_portalCamera.defaultFog = false;
		}
		if(isForPortalCameraUse)
		{
			for (int i=0; i < globalFogScript_portalCamera.Length; i++)
			{
				
				
				globalFogScript_portalCamera[i].enabled = globalFogScript[i].enabled;
				globalFogScript_portalCamera[i].startDistance = globalFogScript[i].startDistance;
				globalFogScript_portalCamera[i].globalFogColor = globalFogScript[i].globalFogColor;
				globalFogScript_portalCamera[i].globalDensity = globalFogScript[i].globalDensity;
	
				
			}
		}
	}
	

	

	
	
	public void DisableGlobalFogScripts()
	{
		foreach(GlobalFog g in globalFogScript)
		{
			g.enabled = false;
		}
	}
	
	/// <summary>
	/// A far clip of 24 hides distant geometry; density climbs at speed per second until it reaches
	/// sceneFogValue.
	/// </summary>
	public IEnumerator StartFadeInSceneFog()
	{
		
			Camera.main.farClipPlane = 24.0f;
			if(isForPortalCameraUse){
				curr_camera = GameObject.FindGameObjectWithTag("PortalCamera");
				curr_camera.camera.farClipPlane = 24.0f;
			}
		
			if(cameraRenderSetting.defaultFogDensity < sceneFogValue){
				cameraRenderSetting.defaultFogDensity += Time.deltaTime * speed;
			}
		yield return null;
	}
	
	public IEnumerator StartFadeOutSceneFog()
	{
			Camera.main.farClipPlane= 100.0f;
			if(isForPortalCameraUse){
				curr_camera = GameObject.FindGameObjectWithTag("PortalCamera");
				curr_camera.camera.farClipPlane = 100.0f;
			}
		
			if(cameraRenderSetting.defaultFogDensity >= sceneFogValue || cameraRenderSetting.defaultFogDensity > 0){
				// Lowers density 4.5 times faster than the fade-in raises it.
				cameraRenderSetting.defaultFogDensity -= Time.deltaTime * 4.5f * speed;
			}
					
		yield return null;
	}
	
	public IEnumerator StartFadeInGlobalFog()
	{
		foreach(GlobalFog g in globalFogScript)
		{
			g.enabled = true;
			// With globalFogSpeed 0.01, density rises 0.01 per second, so going from 0 to 1.4
			// takes 140 s.
			if(g.globalDensity <= 0 || g.globalDensity < 1.4f)
			{
				g.globalDensity += Time.deltaTime * globalFogSpeed;		
			}

		}
		yield return null;
	}
	
	public IEnumerator StartFadeOutGlobalFog()
	{
		
		foreach(GlobalFog g in globalFogScript)
		{
				// Scripts stay enabled here; density drops at twice the fade-in rate, floored at
				// 0, and only while it is between 0 and 1.7.
				if(g.globalDensity > 0 && g.globalDensity < 1.7f)
				{
					g.globalDensity -= Time.deltaTime * 2f * globalFogSpeed;
					g.globalDensity = g.globalDensity < 0 ? 0 : g.globalDensity;
				}
		}
		yield return null;
	}

	/// <summary>
	/// Sets any global fog with density below 1.7 to the dot product plus 0.2, floored at 0; a dot
	/// of 0.5 gives 0.7.
	/// </summary>
	public void GlobalFogWithDotProduct()
	{
		foreach(GlobalFog g in globalFogScript)
		{
				if(g.globalDensity > 0 && g.globalDensity < 1.7f)
				{
					g.globalDensity = dotProductOutdoor + 0.2f;
					g.globalDensity = g.globalDensity < 0 ? 0 : g.globalDensity;
				}
				
				if(g.globalDensity <= 0 || g.globalDensity < 1.4f)
				{
					g.globalDensity =  dotProductOutdoor + 0.2f;
					g.globalDensity = g.globalDensity < 0 ? 0 : g.globalDensity;
				}	
		}
	}
	
	
	
	
}
