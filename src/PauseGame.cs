/*
 * Drives the pause menu: the "Menu" button, or M in web mode, toggles between stop() and run().
 * stop() sets pauseGame, zeroes Time.timeScale and AudioListener.volume, disables the main
 * camera's CameraController, shows the cursor and turns on the blur, and run() undoes each of
 * these. OnGUI draws whichever screen mainWin, settingWin, exitWin or webWin selects, over a
 * full-screen texture in the current language. The language starts from whether an EnglishFlag
 * object exists, can be switched in settings, and is passed to the player's TutorialController on
 * every GUI pass. Other components read pauseGame to halt their own work.
 */
using UnityEngine;

public class PauseGame : MonoBehaviour
{
		private bool mainWin = true;
		public GUIStyle Style;
		public Texture webEnglishTexture;
		public Texture webDanishTexture;
		public Texture englishTexture;
		public Texture danishTexture;
		public Texture exitTextureDanish;
		public Texture exitTextureEnglish;
		public Texture settingTextureDanish;
		public Texture settingTextureEnglish;
		public string resume;
		public string fullscreen;
		public string smallscreen;
		public string high;
		public bool pauseGame;
		private Texture webControlTexture;
		private Texture controlTexture;
		private Texture exitTexture;
		private Texture settingTexture;
		private bool web;
		private bool webWin;
		private bool showGUI;
		private bool settingWin;
		private bool exitWin;
		private bool english;
		private GameObject mainCamera;
		private string FullScreen = "Fullscreen";
		private CameraController cameraController;
		/// <summary>
		/// Enabled state of CameraController, saved by stop() and restored by run(), so a
		/// controller that was already off stays off after resuming.
		/// </summary>
		private bool cameraState;
		private TutorialController tutorial;
		private GameObject englishFlag;
		/// <summary>
		/// Toolbar index 0 to 2 for quality, read again from QualitySettings on each GUI pass.
		/// </summary>
		private int qualityInt;
		private int languageInt;

		private void Start ()
		{
				Debug.Log ("Stand Alone Windows");
				if (!webEnglishTexture) {
						Debug.LogError ("Assign Textures in the inspector.");
						return;
				}
				// English is chosen only when the scene contains an object named EnglishFlag.
				englishFlag = GameObject.Find ("EnglishFlag");
				if (englishFlag != null) {
						webControlTexture = webEnglishTexture;
						controlTexture = englishTexture;
						exitTexture = exitTextureEnglish;
						settingTexture = settingTextureEnglish;
						english = true;
				} else {
						webControlTexture = webDanishTexture;
						controlTexture = danishTexture;
						exitTexture = exitTextureDanish;
						settingTexture = settingTextureEnglish;
						english = false;
				}
				mainCamera = GameObject.FindWithTag ("MainCamera");
				if (!mainCamera) {
						Debug.Log ("main camera not found");
				}
				// Time.timeScale and AudioListener.volume are global and outlast scene loads, so
				// they are set back to 1 in case an earlier stop() left them at 0.
				Time.timeScale = 1f;
				AudioListener.volume = 1f;
				GameObject.FindGameObjectWithTag ("Player").GetComponent<InputController> ().ShowCursor = false;
				tutorial = GameObject.FindGameObjectWithTag ("Player").GetComponent<TutorialController> ();
		}

		private void run ()
		{
				pauseGame = false;
				Time.timeScale = 1f;
				AudioListener.volume = 1f;
				cameraController = Camera.main.GetComponent<CameraController> ();
				cameraController.enabled = cameraState;
				GameObject.FindGameObjectWithTag ("Player").GetComponent<InputController> ().ShowCursor = false;
				mainCamera.GetComponent<BlurEffect> ().enabled = false;
		}

		private void stop ()
		{
				pauseGame = true;
				// A timeScale of 0 freezes scaled time and physics steps, and the zero listener
				// volume silences all audio.
				Time.timeScale = 0f;
				AudioListener.volume = 0f;
				cameraController = Camera.main.GetComponent<CameraController> ();
				// The state must be saved before disabling; in the other order, run() would
				// restore false.
				cameraState = cameraController.enabled;
				cameraController.enabled = false;
				GameObject.FindGameObjectWithTag ("Player").GetComponent<InputController> ().ShowCursor = true;
				if (!mainCamera.GetComponent<BlurEffect> ().enabled)
						mainCamera.GetComponent<BlurEffect> ().enabled = true;
		}

		private void Update ()
		{
				// Web mode uses the M key and webWin in place of "Menu" and showGUI.
				if (web) {
						if (Input.GetKeyDown (KeyCode.M) && webWin) {
								webWin = false;
								run ();

						} else if (Input.GetKeyDown (KeyCode.M) && !webWin) {
								stop ();
								webWin = true;
						}
				} else {
						// The same "Menu" button both opens and closes the menu; opening always
						// resets to the main screen so an old exit prompt does not reappear, and
						// closing also takes off the settings screen, which is drawn outside showGUI.
						if (Input.GetButtonDown ("Menu") && !showGUI) {
								showGUI = true;
								mainWin = true;
								exitWin = false;
								stop ();

						} else if (Input.GetButtonDown ("Menu") && showGUI) {
								showGUI = false;
								settingWin = false;
								run ();
						}
				}
		}

		private void OnGUI ()
		{

				GUI.skin.button = Style;
				GUI.skin.label = Style;
				float buttonWidth;
				int buttonHeight = 45;
				float buttonYOffset = 25;
				// Font size follows screen width: 1280 px gives 1280 / 50 = 25 by integer
				// division, and 1920 px gives 38, clamped to 35. Buttons are 3.5 font sizes wide,
				// for example 87.5 px at size 25.
				Style.fontSize = Mathf.Clamp (Screen.width / 50, 16, 35);
				buttonWidth = Style.fontSize * 3.5f; 
				float yCoord = Screen.height * 0.75f;
				// Quality levels other than these three leave qualityInt at its last value.
				if (QualitySettings.currentLevel == QualityLevel.Fastest)
						qualityInt = 0;
				if (QualitySettings.currentLevel == QualityLevel.Good)
						qualityInt = 1;
				if (QualitySettings.currentLevel == QualityLevel.Fantastic)
						qualityInt = 2;
				// Textures and the tutorial language are set again on every pass, so a language
				// picked on the toolbar shows on the next pass.
				if (english) {

						languageInt = 0;
						webControlTexture = webEnglishTexture;
						controlTexture = englishTexture;
						exitTexture = exitTextureEnglish;
						settingTexture = settingTextureEnglish;
						tutorial.SetLanguage ("English");
				} else {
						languageInt = 1;
						webControlTexture = webDanishTexture;
						controlTexture = danishTexture;
						exitTexture = exitTextureDanish;
						settingTexture = settingTextureDanish;
						tutorial.SetLanguage ("Danish");
				}
				
				
				if (settingWin) {
						if (english) {
								GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), settingTextureEnglish, ScaleMode.ScaleToFit, true, 0);
						} else {
								GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), settingTextureDanish, ScaleMode.ScaleToFit, true, 0);
						}
						GUI.Label (new Rect (Screen.width * 0.5f - 2.8f * buttonWidth, yCoord * 0.5f, 250, 55), english ? "Quality:" : "Kvalitet:");
						string[] qualityCommands =  {english ? "Low" : "Lav", "Medium", english ? "High" : high};
						// GUI.Toolbar returns the index the user clicked, or the index passed in
						// if nothing was clicked.
						qualityInt = GUI.Toolbar (new Rect (Screen.width * 0.5f - 1f * buttonWidth, yCoord * 0.5f, Screen.width * 0.4f, 40), qualityInt, qualityCommands);
						GUI.Label (new Rect (Screen.width * 0.5f - 2.8f * buttonWidth, yCoord * 0.7f, 250, 55), english ? "Language:" : "Sprog:");
						string[] languageCommands =  {"English", "Dansk"};
						languageInt = GUI.Toolbar (new Rect (Screen.width * 0.5f - 1f * buttonWidth, yCoord * 0.7f, Screen.width * 0.3f, 55), languageInt, languageCommands);
						
						
						// Back returns to whichever menu opened the settings, chosen by web.
						if (GUI.Button (new Rect (Screen.width * 0.5f + 2.8f * buttonWidth, yCoord * 0.9f, 250, 55), english ? "Back" : "Tilbage")) {
								if (!web) {
										mainWin = true;
										settingWin = false;
								} else {
										webWin = true;
										settingWin = false;
								}
						}
						// The toolbar indexes are applied once a control changes in this pass: 0
						// to 2 become Fastest, Good and Fantastic, and 0 or 1 picks English or
						// Danish.
						if (GUI.changed) {
								if (qualityInt == 0)
										QualitySettings.currentLevel = QualityLevel.Fastest;
								if (qualityInt == 1)
										QualitySettings.currentLevel = QualityLevel.Good;
								if (qualityInt == 2)
										QualitySettings.currentLevel = QualityLevel.Fantastic;
								if (languageInt == 0)
										english = true;
								if (languageInt == 1)
										english = false;
						}
				}
				
				// web mode
				if (web) {
						if (webWin) {
								GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), webControlTexture, ScaleMode.ScaleToFit, true, 0);
								if (GUI.Button (new Rect (Screen.width * 0.5f - (2 * buttonWidth), yCoord - buttonYOffset, buttonWidth, buttonHeight), english ? "Resume" : resume)) {
										// resume game
										webWin = false;
										run ();
								
								}
								
								if (GUI.Button (new Rect (Screen.width * 0.5f - (0 * buttonWidth), yCoord - buttonYOffset, buttonWidth + 40, buttonHeight + 8), english ? "Setting" : "Indstillinger")) {
										// setting options
										webWin = false;
										settingWin = true;
								}
								// Toggles fullscreen, then relabels the button in the current
								// language with the mode it would switch to next.
								if (GUI.Button (new Rect (Screen.width * 0.5f + (2 * buttonWidth), yCoord - buttonYOffset, buttonWidth + 60, buttonHeight), FullScreen)) {
										// switch to fullscreen mode
										Screen.fullScreen = !Screen.fullScreen;
										if (Screen.fullScreen)
												FullScreen = english ? "Small screen" : smallscreen;
										else
												FullScreen = english ? "Fullscreen" : fullscreen;
								
								}
						}
				} else {
						// pause menu
						if (showGUI) {
								// Returning here skips the pause screens for this pass.
								if (!englishTexture) {
										Debug.LogError ("Assign a Texture in the inspector.");
										return;
								}
								
								if (mainWin) {
										GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), controlTexture, ScaleMode.ScaleToFit, true, 0);
										
										if (GUI.Button (new Rect (Screen.width * 0.5f - (2 * buttonWidth), yCoord - buttonYOffset, buttonWidth + 25, buttonHeight + 8), english ? "Resume" : resume)) {
												// resume game
												mainWin = false;
												showGUI = false;
												run ();
										
										}
										
										if (GUI.Button (new Rect (Screen.width * 0.5f - (0 * buttonWidth), yCoord - buttonYOffset, buttonWidth + 40, buttonHeight + 8), english ? "Setting" : "Indstillinger")) {
												// setting options
												mainWin = false;
												settingWin = true;
										}
										if (GUI.Button (new Rect (Screen.width * 0.5f + (2 * buttonWidth), yCoord - buttonYOffset, buttonWidth + 10, buttonHeight), english ? "Exit" : "Afslut")) {
												// back to menu
												mainWin = false;
												exitWin = true;
										
										}
								}
								
								// The exit prompt replaces the main screen: YES calls
								// Application.Quit, which has no effect in the editor, and NO goes
								// back to the main screen.
								if (exitWin) {
										GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), exitTexture, ScaleMode.ScaleToFit, true, 0);
										if (GUI.Button (new Rect (Screen.width * 0.5f - (1 * buttonWidth), yCoord - 42, 100, 40), english ? "YES" : "JA")) {
												Application.Quit ();
										}
										if (GUI.Button (new Rect (Screen.width * 0.5f + (1 * buttonWidth), yCoord - 42, 100, 40), english ? "NO" : "NEJ")) {
												mainWin = true;
												exitWin = false;
										}
								}
						}
				}
		}
}
