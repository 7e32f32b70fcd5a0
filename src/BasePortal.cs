/*
 * Base for portal scripts: Awake caches this object's GameObject, Transform and Renderer, fills
 * static camera and player references shared by every instance, then calls NewAwake; Start calls
 * NewStart, so subclasses override these hooks.
 */
using UnityEngine;

public class BasePortal : MonoBehaviour 
{
	[HideInInspector]
	public GameObject thisGO;
	[HideInInspector]
	public Transform thisTFM;
	[HideInInspector]
	public Renderer thisRenderer;
	
	public static GameObject mainPlayer;
	public static Transform mainPlayerTFM;
	
	public static Camera mainCamera;
	public static GameObject mainCameraGO;
	public static Transform mainCameraTFM;
	
	public static bool guiEnabled = true;
	
	void Awake()
	{
		thisGO = gameObject;
		thisTFM = transform;
		thisRenderer = renderer;
		
		GetMainCamera();
		GetMainPlayer();
		
		NewAwake();
	}
	
	public virtual void NewAwake()
	{
		//your awake code goes here
	}
	
	void Start()
	{
		NewStart();
	}
	
	public virtual void NewStart()
	{
		//start code goes here
	}
	
	#region Getting Items
	public void GetMainPlayer()
	{
		// Each instance's Awake overwrites the shared statics; without a Player, mainPlayer
		// becomes null.
		mainPlayer = GameObject.FindWithTag("Player");
		if(mainPlayer != null)
		{
			mainPlayerTFM = mainPlayer.transform;
		}
		else
		{
			Debug.LogWarning("No player transform for "+this.GetType().Name+", shutting down", this);
			this.enabled = false;
		}
	}
	
	public void GetMainCamera()
	{
		// Without a main camera, the previous static camera references stay as they were.
		if(Camera.main != null)
		{
			mainCamera = Camera.main;
			mainCameraGO = mainCamera.gameObject;
			mainCameraTFM = mainCamera.transform;
		}
	}
	#endregion
}
