/*
 * Runs the final cutscene when the player enters this trigger. The steps are audio, depth of
 * field, a frozen player, a shut door, then the player pushed along the steps points, girl
 * animations, fog, a fade and the end scene. Start caches player and camera components and sets
 * the fog height, and LateUpdate plays the doctor's first clip for half a second on the first
 * frame. The sequence is a coroutine in OnTriggerEnter, and its pauses are nested WaitForSec
 * coroutines.
 */
using UnityEngine;

public class FinalCutscene : MonoBehaviour {
	public AnimationClip[] girlsAnimation;
	public AnimationClip[] doctorsAnimation;
	public GameObject girl;
	public GameObject doctor;
	public GUITexture guiTex;
	public Transform[] steps;
	public float[] timings;
	public GameObject handle;
	public GameObject pipe;
	public float speed;
	private DoorHandle doorHandle;
	public AudioClip[] cutSceneAudio;

	private float seconds;
	
	// Girl components
	private GameObject girlGO;
	private CharacterMotor characterMotor;
	private CameraController camController;

	// Properties
	private bool doMoveTowardsDoctor = false;
	private bool isDoctorOnWindow = false;
	private bool showTime = false;
	private float startTime = 0f;
	private int step = 0;
	private GameObject mainPlayer;
	private GlobalFog globalFogScript;
	private CharacterController characterController;
	private DepthOfField34 depthOfFieldScript;
	private GameObject[] audioSources;

	private void Start()
	{
		mainPlayer = GameObject.FindGameObjectWithTag("Player");
		
		characterMotor = mainPlayer.GetComponent(typeof(CharacterMotor)) as CharacterMotor;
		characterController = mainPlayer.GetComponent(typeof(CharacterController)) as CharacterController;
		depthOfFieldScript = Camera.main.GetComponent(typeof(DepthOfField34)) as DepthOfField34;
		camController = Camera.main.GetComponent(typeof(CameraController)) as CameraController;
		girlGO = GameObject.FindGameObjectWithTag("Girl");
		
		doorHandle = handle.GetComponent(typeof(DoorHandle)) as DoorHandle;
		globalFogScript = Camera.main.GetComponent(typeof(GlobalFog)) as GlobalFog;
		
		globalFogScript.heightScale = 3.27f;
		globalFogScript.height = -6.5187f;
		
		playDoctorAnimation();
		
		// Layer 10 gives the kick clip priority over clips on lower layers when they play
		// together.
		girlGO.animation["girl_kick"].layer = 10;
		
		audioSources = GameObject.FindGameObjectsWithTag("CutSceneAudioSource");
	}
	
	void LateUpdate()
	{
		if (!isDoctorOnWindow)
		{
			StartCoroutine(playDoctorAnimation());
			isDoctorOnWindow = true;
		}
	}
	
	/// <summary>
	/// Wraps WaitForSeconds so the sequence can pause with yield return StartCoroutine.
	/// </summary>
	public System.Collections.IEnumerator WaitForSec(float sec)
	{
		yield return new WaitForSeconds(sec);
	}
	
	/// <summary>
	/// Moves the player transform directly at speed units per second until it is within 0.001 units
	/// of the point.
	/// </summary>
	public System.Collections.IEnumerator MoveTowardsDoctor(Vector3 to)
	{
		while (Vector3.Distance(mainPlayer.transform.position, to) > 0.001f)
		{
			mainPlayer.transform.position = Vector3.MoveTowards(mainPlayer.transform.position, to, Time.deltaTime*speed);
			yield return null;
		}
	}
	
	/// <summary>
	/// Unity runs an OnTriggerEnter that returns IEnumerator as a coroutine. After the player
	/// enters, loading starts 20.5 s plus the sum of timings plus 15 s later.
	/// </summary>
	public System.Collections.IEnumerator OnTriggerEnter(Collider other)
	{	
		if (other.gameObject.tag == "DoctorsRoomDoor")
		{
			Camera.main.farClipPlane = 100f;
		}
		
		if (other.gameObject.tag == "Player")
		{
			// Each clip index plays the audio source found at that same index; the clips are not
			// assigned here.
			for (int i = 0; i < cutSceneAudio.Length; i++)
			{
				audioSources[i].audio.Play();
			}
			
			depthOfFieldScript.enabled = true;
			depthOfFieldScript.focalSize = 7.5f;
			
			characterMotor.enabled = false;
			characterMotor.canControl = false;

			doctor.animation.Play(doctorsAnimation[0].name);
			
			startTime = Time.time;
			showTime = true;
			
			yield return StartCoroutine(WaitForSec(0));
			
			doorHandle.ShutDoorForever();

			yield return StartCoroutine(WaitForSec(20.5f));
			
			pipe.active = false;
			doMoveTowardsDoctor = true;
			
			// Each move runs on its own, so timings[i] sets when the next move starts, not when
			// this one ends.
			for (int i = 0; i < steps.Length-1; i++)
			{
				StartCoroutine(MoveTowardsDoctor(steps[i].position));
				yield return StartCoroutine(WaitForSec(timings[i]));
			}
			
			girlGO.animation.Play(girlsAnimation[1].name);
			
			yield return StartCoroutine(WaitForSec(2f));
			
			StartCoroutine(MoveTowardsDoctor(steps[steps.Length-1].position));
			globalFogScript.enabled = true;
			
			yield return StartCoroutine(WaitForSec(6f));
			yield return StartCoroutine(WaitForSec(1f));

			// At half speed the crawl-out clip takes twice its length while the fade runs.
			girlGO.animation["GirlAnimationGRawlOut"].speed = 0.5f;
			girlGO.animation.Play("GirlAnimationGRawlOut");

			StartCoroutine(FadeOut());
			
			yield return StartCoroutine(WaitForSec(6f));
			StartCoroutine(NextLevel());

		}
	}
	
	/// <summary>
	/// Alpha rises 0.5 per second up to 150/255, about 1.2 seconds from transparent.
	/// </summary>
	public System.Collections.IEnumerator FadeOut()
	{
		while(guiTex.color.a < 150f / 255f)
		{
			guiTex.color = new Color(guiTex.color.r, guiTex.color.g, guiTex.color.b, guiTex.color.a + Time.deltaTime * 0.5f);
			yield return null;
		}
	}
	
	/// <summary>
	/// Plays each girl clip for its own length, in array order.
	/// </summary>
	public System.Collections.IEnumerator playSequenceOfAnimations()
	{
		for (int i = 0; i < girlsAnimation.Length; i++)
		{		
			girlGO.animation.Play(girlsAnimation[i].name);
			yield return StartCoroutine(WaitForSec(girlsAnimation[i].length));
		}
	}
	
	public System.Collections.IEnumerator playDoctorAnimation()
	{
		doctor.animation.Play(doctorsAnimation[0].name);
		yield return new WaitForSeconds(.5f);
		doctor.animation.Stop(doctorsAnimation[0].name);
	}

	/// <summary>
	/// Polls each frame until the end scene is available to load, then removes the kept game state
	/// and loads it.
	/// </summary>
	public System.Collections.IEnumerator NextLevel()
	{
		while(!Application.CanStreamedLevelBeLoaded("EndScene"))
		{
			yield return new WaitForEndOfFrame();
		}
		
		Destroy(GameState.Instance.gameObject);
		Application.LoadLevel("EndScene");
	}
}
