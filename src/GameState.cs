/*
 * Persistent singleton that moves the player between scenes and back to a spawn point. A
 * checkpoint reload saves the player's position and drug level, picks the scene from the Zone
 * above that position, and loads it. After the load, OnLevelWasLoaded starts
 * FindAndPlacePlayerWhenItExists, which waits for the new player, moves it to a spawn point and
 * may play a stand-up animation with the camera paused. Fields such as lastPlayerPosition and
 * levelToLoad carry data across the load because the object is never destroyed on load.
 * FadeOutBlack and UndoEffect run a blur and vignette screen effect.
 */
using UnityEngine;
using System.Collections;

public class GameState : MonoBehaviour {
	
	#region Singleton
	private static GameState instance;
	/// <summary>
	/// Lookup order is an existing GameState in the scene, then a copy of the _GameState prefab
	/// from Resources, then the component added to that copy or to a new GameObject.
	/// </summary>
	public static GameState Instance {
		get 
		{ 
			if (instance == null)  {
				instance = FindObjectOfType(typeof(GameState)) as GameState;
				
				GameObject go=null;
				if(!instance)
				{                                      
					go = Instantiate(Resources.Load("_Prefabs/_GameState", typeof(GameObject))) as GameObject;
					go.name = "_GameState";
					instance = go.GetComponent<GameState>();
				}				
				
				if (!instance) {
					if(!go) {
						go = new GameObject("_GameState");
					}
					
					instance = go.AddComponent<GameState>();
					
				}
			}
			
			return instance;
			
		}
	}
	void Awake () {
		// A second GameState, such as one placed in a scene that is loaded again, destroys itself
		// so the first keeps its saved fields.
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this;


		if(!player)
		{
			GameObject playerObj = GameObject.FindWithTag("Player");
			if(playerObj)
			{
				player = playerObj.transform;
			}  
			else 
			{
				// With no player yet, the coroutine checks every frame and places the player once
				// it appears.
				StartCoroutine(FindAndPlacePlayerWhenItExists());
			}
		}
		
		// An empty name falls back to the current scene, so a reload with no zone name reloads
		// this scene.
		if(levelToLoad == null || levelToLoad.Length == 0) 
		{ 
			levelToLoad = Application.loadedLevelName;
		}
		if(player)
		{
			hideControllerScript = player.GetComponent<HideController>();
		}
		
		// Surviving scene loads keeps lastPlayerPosition and lastPlayerDrugLevel for the next
		// scene.
		DontDestroyOnLoad(this.gameObject);
		// The main camera may come with the player, who may not be here yet.
		if(Camera.main)
		{
			vig = Camera.main.GetComponent<Vignetting>();
			camController = Camera.main.GetComponent<CameraController>();
		}
	
	}
	#endregion
	
		
	public Transform player;
	public Transform initialSpawnPoint;
	/// <summary>
	/// Written before a reload with its height set to 0.1, then used after the load to choose the
	/// spawn point.
	/// </summary>
	public Vector3 lastPlayerPosition;
	public float lastPlayerDrugLevel;
	public GUITexture guiTex;
	public string levelToLoad;
	/// <summary>
	/// Lets the special-case spawn point be chosen when none matches the last position;
	/// LoadFromCheckpointHelperSameDrugLevel clears it once its load finishes.
	/// </summary>
	public bool preferSpecialCaseSpawnpoints = false;
	
	public int enemiesSeeingPlayer = 0;
	
	private Transform playerChild;
	private CameraController camController;
	private Vignetting vig;
	private BlurEffect blur;
	private HideController hideControllerScript;
	
	/// <summary>
	/// The controller is fetched again from Camera.main because the camera may have come with a
	/// newly loaded player.
	/// </summary>
	public IEnumerator ResetCameraAfterAnimation (float length) {
        yield return new WaitForSeconds (length);
        camController = Camera.main.GetComponent<CameraController>();
        camController.enabled = true;
        camController.ResetAngles();
        camController.SetAsStartRotation();
    }	
	
	private IEnumerator FindAndPlacePlayerWhenItExists()
	{
		GameObject playerGO;
		// Checks once per frame and leaves through the break as soon as a Player-tagged object
		// exists.
		do {
			playerGO = GameObject.FindWithTag("Player");
			if(playerGO)
			{
				player = playerGO.transform;
				break;
			}
			yield return new WaitForEndOfFrame();
		} while(!player);
		
		
		//just to be sure
		PlayerState.Instance.currentDrugLevel = lastPlayerDrugLevel;
		
		// Spawn choice goes in order: the point matching lastPlayerPosition, then, if special
		// cases are preferred, the first Respawn object with useThisInSpecialCase, otherwise the
		// first Respawn object.
		Transform spawnPoint = SpawnPoint.FindSpawnPointFrom(lastPlayerPosition);
		if(!spawnPoint) 
		{
			if(preferSpecialCaseSpawnpoints) 
			{
				foreach(GameObject go in GameObject.FindGameObjectsWithTag("Respawn"))
				{
					SpawnPoint sp = go.GetComponent<SpawnPoint>();
					if(sp && sp.useThisInSpecialCase)
					{
						spawnPoint = sp.transform;
						break;
					}
				}
			}
			else 
			{
				GameObject go = GameObject.FindWithTag("Respawn");
				if(go)
				{
					spawnPoint = go.transform;
				}  
			}
		}
		if(spawnPoint)
		{
			
			player.position = spawnPoint.position;
            player.rotation = spawnPoint.rotation;
				
			// Only ordinary spawn points play the stand-up; special-case points place the player
			// and leave the camera enabled.
			if(!spawnPoint.GetComponent<SpawnPoint>().useThisInSpecialCase) { 	
				if(!playerChild) {
					playerChild = player.FindChild("Girl");
				}
				
				// At half speed the clip runs twice its length, so the camera reset waits length
				// times 2; for example, a 1.5 s clip plays for 3 s.
				playerChild.animation["StandUp"].layer = 10;
        		playerChild.animation["StandUp"].speed = 0.5f;
				playerChild.animation.CrossFade("StandUp");
				camController = Camera.main.GetComponent<CameraController>();
				// Camera control stays off until ResetCameraAfterAnimation enables it again.
				camController.enabled = false;
				StartCoroutine(ResetCameraAfterAnimation(playerChild.animation["StandUp"].length*2));
			}
		}
		
		// Draws the path from the new position to the saved one in the scene view for 5 seconds.
		Debug.DrawLine(player.position, lastPlayerPosition, Color.cyan, 5);
		Debug.DrawLine(player.position, lastPlayerPosition, Color.green, 5);
	}
	
	
	

	public IEnumerator FadeOutBlack() {

		// Texture alpha starts at 0.5 and FadeIn lowers it by 0.2 per second, so it clears in
		// about 2.5 s.
		guiTex.color = new Color (guiTex.color.r, guiTex.color.g, guiTex.color.b, 0.5f); 
		vig = Camera.main.GetComponent<Vignetting>();
		blur = Camera.main.GetComponent<BlurEffect>();
		blur.enabled = true;
		blur.iterations = 6;
		blur.blurSpread = 2.0f;
		vig.intensity = 30f;
		StartCoroutine(FadeIn(0.2f));
		yield return new WaitForSeconds(0.1f);
		// UndoEffect starts 0.1 s after the blur and vignette are raised to their peak.
		StartCoroutine(UndoEffect());
	}
	
	/// <summary>
	/// Blur iterations drop by one per frame, from 6 to 0 in six frames. Then each frame the spread
	/// and intensity shrink in proportion to themselves. At 1.5 per second, intensity falls from 30
	/// to its floor of 4.5 in about 1.3 s. At 0.5 per second, the spread falls from 2.0 to 0.2 in
	/// about 4.6 s, and at that point the blur is switched off.
	/// </summary>
	private IEnumerator UndoEffect() {
		while(blur.iterations > 0) {
			blur.iterations--;
			yield return new WaitForSeconds(0);
		}
		while(blur.blurSpread > 0.1f) {
			if(blur.blurSpread > 0.2f) {
				if(vig.intensity > 4.5f) {
					vig.intensity -= vig.intensity * Time.deltaTime * 1.5f;
				} else {
					vig.intensity = 4.5f;
				}
				blur.blurSpread -= blur.blurSpread * Time.deltaTime * 0.5f;
				yield return new WaitForSeconds(0); 
			} else {
				blur.enabled = false;
				yield break;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		if(!player) {
			GameObject playerObj = GameObject.FindWithTag("Player");
			if(playerObj) {
				player = playerObj.transform;
			}
		}
		
		// A player who comes later is placed by FindAndPlacePlayerWhenItExists.
		if(initialSpawnPoint && player) {
			player.position = initialSpawnPoint.position;
			player.rotation = initialSpawnPoint.rotation;
		}
	}
	
	public void LoadFromCheckpoint() {
		StartCoroutine(LoadFromCheckpointHelper());
	}
	
	public void LoadFromCheckpointSameDrugLevel(){
		StartCoroutine(LoadFromCheckpointHelperSameDrugLevel());
	}
	
	/// <summary>
	/// Each death raises the drug level by one; from 3 it resets to 1 and goes to 3DMenu instead.
	/// For example, level 2 becomes 3 and the zone's scene reloads, while level 3 ends the run.
	/// </summary>
	private IEnumerator LoadFromCheckpointHelper() {
		if(player)  {
			lastPlayerPosition = player.transform.position;
		}
		lastPlayerPosition.y = 0.1f;

		if(PlayerState.Instance.currentDrugLevel < 3) { 
			PlayerState.Instance.currentDrugLevel += 1; 
		} else { 
			PlayerState.Instance.currentDrugLevel = 1; 
			
			Destroy(this.gameObject);
			// Clearing the static field makes the next Instance access build a new GameState.
			instance = null;
			
			while(!Application.CanStreamedLevelBeLoaded("3DMenu"))
			{
				yield return new WaitForEndOfFrame();
			}
			yield return Application.LoadLevelAsync("3DMenu");
			yield return new WaitForEndOfFrame();
			yield break;
		}
		
		lastPlayerDrugLevel = PlayerState.Instance.currentDrugLevel;
			
		if(player) {
			// The old player is removed before the load, so placement waits for the one the new
			// scene brings.
			Destroy(player.gameObject);
		}

		// A non-empty levelName on the ZoneLevelName above the saved position replaces
		// levelToLoad; otherwise the previous name is kept.
		Transform zoneTransform = TileHelper.TraceUp("Zone", lastPlayerPosition);
		if(zoneTransform)
		{
			ZoneLevelName levelNameScript = zoneTransform.GetComponent<ZoneLevelName>();
			if(levelNameScript && levelNameScript.levelName != null && levelNameScript.levelName.Length > 0)
			{
				//Set name of level to load to zone level name
				levelToLoad = levelNameScript.levelName;
			}
		}
		
		// Loading starts only once the streamed scene is available, checked every frame.
		while(!Application.CanStreamedLevelBeLoaded(levelToLoad))
		{
			yield return new WaitForEndOfFrame();
		}
		Application.LoadLevel(levelToLoad);
		
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Unlike LoadFromCheckpointHelper, this keeps the drug level and the player object and loads
	/// asynchronously.
	/// </summary>
	private IEnumerator LoadFromCheckpointHelperSameDrugLevel() {

		if(player) {
			lastPlayerPosition = player.transform.position;
		}
		lastPlayerPosition.y = 0.1f;
		lastPlayerDrugLevel = PlayerState.Instance.currentDrugLevel;
		
		player.GetComponent<HideController>().ResetCameraAngles();

		Transform zoneTransform = TileHelper.TraceUp("Zone", lastPlayerPosition);
		if(zoneTransform)
		{
			ZoneLevelName levelNameScript = zoneTransform.GetComponent<ZoneLevelName>();
			if(levelNameScript && levelNameScript.levelName != null && levelNameScript.levelName.Length > 0)
			{
				//Set name of level to load to zone level name
				levelToLoad = levelNameScript.levelName;
			}
		}
		
		while(!Application.CanStreamedLevelBeLoaded(levelToLoad))
		{
			yield return new WaitForEndOfFrame();
		}
		yield return Application.LoadLevelAsync(levelToLoad);
		
		yield return new WaitForEndOfFrame();
		
		preferSpecialCaseSpawnpoints = false;
	}
	
	void OnLevelWasLoaded()
	{
		enemiesSeeingPlayer = 0;
		PlayerState.Instance.currentState = PlayerState.State.normal;
		// The loaded scene brings a new player; the one found in Awake is gone.
		hideControllerScript = GameObject.FindWithTag("Player").GetComponent<HideController>();
		
		// The minigame tutorial is turned on only in level1_zone1 and off in every other scene.
		if(Application.loadedLevelName == "level1_zone1")
		{
			hideControllerScript.startMinigameTutorial = true;
		}
		else
		{
			hideControllerScript.startMinigameTutorial = false;
		}
		
		// When this runs more than once in the same frame, only the first call starts the
		// placement coroutine.
		bool hasLoadedFrameThisFrame = lastLoadedFrame == Time.frameCount;
		lastLoadedFrame = Time.frameCount;
		if(hasLoadedFrameThisFrame)
			return;
		
		StartCoroutine(FindAndPlacePlayerWhenItExists());
	}
	
	
	/// <summary>
	/// Starts at -1, so it never matches the first frame count, which is zero or more.
	/// </summary>
	private static int lastLoadedFrame = -1;

	// Fade to given guiTexture
	public IEnumerator FadeIn(float fadeOutSpeed) {
        // Alpha drops by fadeOutSpeed per second and stops once it reaches zero or below.
        while(guiTex.color.a > 0) {
			guiTex.color = new Color(guiTex.color.r, guiTex.color.g, guiTex.color.b, guiTex.color.a - Time.deltaTime * fadeOutSpeed);
			yield return null;
		}
	}
	
}
