/*
 * An immediate-mode main menu. Flag buttons choose the language. Each language screen sets the
 * shared LanguageManager language, reloads CSV_Parser, and labels its buttons from words[0..2].
 * Start loads the cutscene, while credits and controls show text in this object's GUIText. Boolean
 * screen flags act as a state machine driven from OnGUI. Update first recomputes button rectangles
 * from screen fractions. The wasAtCredits and wasAtControls flags keep menu buttons hidden until
 * the mouse is released. This needs an object tagged LanguageManager that carries both components.
 */
using UnityEngine;

public class MenuScript : MonoBehaviour {
	
	/// <summary>
	/// The button fields are fractions of the screen size, e.g. leftForButton 0.4 on a
	/// 1920-pixel-wide screen gives x = 768.
	/// </summary>
	public float leftForButton;
	public float topForButton;
	public float widthForButton;
	public float heightForButton;
	
	public float leftLBForButton;
	public float topLBForButton;
	public float widthLBForButton;
	public float heightLBForButton;
	
	/// <summary>
	/// Pixel offset per row below the first button; the second and third buttons use 2× and 3× this
	/// value.
	/// </summary>
	public float buttonYSize=1;
	
	public float ySize;
	
	/// <summary>
	/// Set in Start, as Screen may not be read while the component is made; Update overwrites this
	/// anyway.
	/// </summary>
	public float lbSize;
	/// <summary>
	/// Fraction of screen width between the two flag buttons; Update turns it into lbSize.
	/// </summary>
	public float languageButtonSize;
	
	CSV_Parser language;
	LanguageManager languageToggle;
	
	/// <summary>
	/// Holds localization tags; at least three are needed, for start, credits and controls.
	/// </summary>
	public string[] words;
	
	Rect rect_Button;
    Rect languageButtons;
	
	/// <summary>
	/// The only screen on at launch, so the menu opens on the language choice.
	/// </summary>
	bool LanguageMenuScreen = true;
	bool EnglishMenuScreen;
	bool DanishMenuScreen;
	bool CreditsMenuScreen;
	bool ControlsMenuScreen;
	
	Color yellow;
	
	public string hover;
	
	public AudioClip mouseClick;
	public AudioClip mouseHover;
	public float volumeClick = 0.5f;
	
	public GUIText credits;
	public CreditsText creditsScript;
	string englishCredits;
	public string danishCredits;
	
	string englishControls;
	public string danishControls;

	public Texture EnglishTex;
	public Texture DanishTex;
	public Texture2D background;
	public GUIStyle flagsButton;

	public Transform start;
	public Transform end;
	public Transform controlsPosition;
	public float speed;
	public float resetTime;
	/// <summary>
	/// Set when a click leaves credits or controls, and cleared by LateUpdate on mouse release.
	/// </summary>
	bool wasAtCredits;
	bool wasAtControls;
	
	// Use this for initialization
	void Start () 
	{
		lbSize = Screen.width * 0.01f;
		language = GameObject.FindGameObjectWithTag("LanguageManager").GetComponent<CSV_Parser>();
		languageToggle = GameObject.FindGameObjectWithTag("LanguageManager").GetComponent<LanguageManager>();
		credits = GetComponent<GUIText>();
		englishCredits = "Game Director: Nora Vale\n\nGame Designer: Oscar Reed\n\nLevel Designer: Eli Brandt\n\nLead Game Programmer: Tom Ashby\n\nGame Programmer: Ivan Petrov, Eric Lund, Paul Dorne,\n\n Karl Winther, Andrei Voss, Lin Zhao, Nikos Dimas\n\nArt Director: Felix Haber\n\nAnimator: Rasmus Holm\n\nCG Artists: Mikkel Berg, Jonas Falk\n\nAudio Designer: Henrik Moll\n\nProject Manager: Marco Tessari";
		englishControls = "W - move forwards\n\nA - strafe left\n\nS - move backwards\n\nD - strafe right\n\nQ - lean left\n\nE - lean right\n\nCTRL - sneak\n\nSHIFT - run\n\nLMB - interact";
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Update runs before OnGUI each frame, so the buttons follow screen resizes.
		rect_Button = new Rect(Screen.width * leftForButton, Screen.height * topForButton, Screen.width * widthForButton, Screen.height * heightForButton);
		languageButtons =  new Rect(Screen.width * leftLBForButton,Screen.height * topLBForButton,Screen.width * widthLBForButton, Screen.height * heightLBForButton); 
		lbSize = Screen.width * languageButtonSize;
	}
	
	void LateUpdate()
	{

		// GUI.Button fires on mouse release, so keeping the menu hidden until the release stops
		// the click that closed credits or controls from also pressing a menu button in the same
		// place.
		if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
		{
			if(DanishMenuScreen || EnglishMenuScreen)
			{
				wasAtCredits = false;
				wasAtControls = false;
			}
		}
	}

	void OnGUI()
	{
		
		// Forces both language screens off while the flags are shown.
		if(LanguageMenuScreen)
		{
			EnglishMenuScreen = false;
			DanishMenuScreen = false;
			if(GUI.Button(new Rect(languageButtons.x, languageButtons.y, languageButtons.width, languageButtons.height), EnglishTex, flagsButton))
			{
				LanguageMenuScreen = false;
				EnglishMenuScreen = true;
			}
			
			// The Danish flag sits lbSize pixels right of the English one, e.g. 0.1 × 1280 = 128
			// px.
			if(GUI.Button(new Rect(languageButtons.x + lbSize, languageButtons.y, languageButtons.width, languageButtons.height), DanishTex, flagsButton))
			{
				LanguageMenuScreen = false;
				DanishMenuScreen = true;
			}
		}


										////ENGLISH LANGUAGE SELECTED////		
		if(EnglishMenuScreen && !wasAtControls && !wasAtCredits) //English menu screen
		{
	
			// The dictionary is rebuilt on every OnGUI call while this screen shows, so LookUpWord
			// reads the English column.
			languageToggle.gameLanguage = LanguageManager.Language.English;
			language.LoadLanguage();
			
			if(GUI.Button(new Rect(rect_Button.x, rect_Button.y, rect_Button.width, rect_Button.height),new GUIContent(language.LookUpWord(words[0]), language.LookUpWord(words[0]))))
			{
				print("Start danish version of the game");	
				// Keeps the object named "EnglishFlag" alive into the cutscene; the Danish branch
				// does not.
				DontDestroyOnLoad(GameObject.Find("EnglishFlag"));
				Application.LoadLevelAsync("First_Cutscene");
			}
			
			if(GUI.Button(new Rect(rect_Button.x, rect_Button.y + ( 2.0f * buttonYSize) , rect_Button.width, rect_Button.height), language.LookUpWord(words[1])))
			{
				EnglishMenuScreen = false;
				resetTime = Time.time;
				credits.text = englishCredits;
				CreditsMenuScreen = true;
				
			}
			
			if(GUI.Button(new Rect(rect_Button.x, rect_Button.y + ( 3.0f * buttonYSize) , rect_Button.width, rect_Button.height), language.LookUpWord(words[2])))
			{
				EnglishMenuScreen = false;
				credits.text = englishControls;
				ControlsMenuScreen = true;
				
			}
		}


										////DANISH LANGUAGE SELECTED////
		if(DanishMenuScreen && !wasAtControls && !wasAtCredits) //Danish menu screen
		{
			
			languageToggle.gameLanguage = LanguageManager.Language.Danish;
			language.LoadLanguage();
			
			if(GUI.Button(new Rect(rect_Button.x, rect_Button.y, rect_Button.width, rect_Button.height), new GUIContent(language.LookUpWord(words[0]),language.LookUpWord(words[0]))))
			{
				print("Start");	
				Application.LoadLevelAsync("First_Cutscene");
			}
			

			if(GUI.Button(new Rect(rect_Button.x, rect_Button.y + (2.0f * buttonYSize), rect_Button.width, rect_Button.height), language.LookUpWord(words[1])))
			{
				DanishMenuScreen = false;
				resetTime = Time.time;
				credits.text = danishCredits;
				CreditsMenuScreen = true;
				
				
			}
			
			if(GUI.Button(new Rect(rect_Button.x, rect_Button.y + (3.0f * buttonYSize), rect_Button.width, rect_Button.height), language.LookUpWord(words[2])))
			{
				DanishMenuScreen = false;
				credits.text = danishControls;
				ControlsMenuScreen = true;
				
			}
		}
		
										////Credits////
		if(CreditsMenuScreen)
		{
			// Lerp clamps its factor, so the text slides from start to end over 1/speed seconds
			// after resetTime, e.g. 20 s when speed is 0.05.
			transform.position = Vector3.Lerp(start.position, end.position, (Time.time - resetTime) * speed);
			
			if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			{

				wasAtCredits = true;

				// Any language other than English returns to the Danish screen.
				if(languageToggle.gameLanguage == LanguageManager.Language.English)
				{
					EnglishMenuScreen = true;
				}
				else
				{
					DanishMenuScreen = true;
				}
				credits.text = string.Empty;	
				CreditsMenuScreen = false;
			}
		}
		
		                                ////Controls Menu Screen////
		if(ControlsMenuScreen)
		{
			// Controls text is pinned at a fixed spot instead of sliding.
			transform.position = controlsPosition.position;
			
			if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			{
				wasAtControls = true;
				
				if(languageToggle.gameLanguage == LanguageManager.Language.English)
				{
					EnglishMenuScreen = true;
				}
				else
				{
					DanishMenuScreen = true;
				}
				credits.text = string.Empty;
				ControlsMenuScreen = false;
			}
		}
	}
}
