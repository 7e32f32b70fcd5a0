/*
 * Drives the main menu scene: the camera flies between menu spots, menu text groups are shown or
 * hidden per language, quality settings are applied, and play fades out and loads the cutscene.
 * Start caches the children of each menu group and the labels used for highlighting, then fades
 * the screen in. Each frame, Update first advances any camera move whose direction flag is set.
 * Only while no move is running does it read the public number as a menu command. Most commands
 * reset number to 0 so they run once, while the play commands hand off to coroutines that share
 * the fade texture.
 */
using System;
using System.Collections;
using UnityEngine;

public class Main : MonoBehaviour
{
	
	/// <summary>
	/// Pending menu command read by Update, where 0 means none. Values 1 to 17 select the actions
	/// handled there, and most branches reset it to 0 after acting.
	/// </summary>
	public int number;
	public float speed;
	private GameObject controlTarget, mainTarget, creditTarget, qualityTarget;
	private GameObject[] qualityColor, languageColor, englishMenu, danishMenu, controls, credits, settings, indstillinger;
	private Vector3 controlTargetPosition;
	/// <summary>
	/// True while move is still sliding the camera toward a target; Update ignores number until it
	/// is false again.
	/// </summary>
	public bool running;
	/// <summary>
	/// Direction flags passed by ref to move: a command sets one true, and move clears it when the
	/// camera arrives.
	/// </summary>
	private bool MainToCon, ConToMain, MainToCre, CreToMain, MainToQua, QuaToMain;
	public GUITexture fadeOutTexture;
	public float fadeOutSpeed;
    private Color Highlight;
	// Use this for initialization
	void Start () 
	{
        Screen.lockCursor = false;
        Screen.showCursor = true;
		// Each channel is divided by 255 because Color takes values from 0 to 1.
		Highlight = new Color (92f / 255f, 158f / 255f, 189f / 255f);
		//All the menu groups
		englishMenu = findObjs ("/EnglishMenu");
		danishMenu  = findObjs ("/DanishMenu");
		controls    = findObjs ("/Controls");
		credits     = findObjs ("/Credits");
		settings	= findObjs ("/Settings");
		indstillinger = findObjs ("/Indstillinger");
		
		//Quality settings text objects
		qualityColor = new GameObject[6];
		languageColor = new GameObject[4];
		string[] qualityLabels  = {"High", "Medium", "Low", "DHigh", "DMedium", "DLow"};
		string [] languageLabels = {"English", "Dansk", "DEnglish", "DDansk"};
		int i = 0;
		foreach(string label in qualityLabels)
		{
			qualityColor[i] = GameObject.Find (label);
			i++;
		}
		int j = 0;
		foreach(string label in languageLabels)
		{
			languageColor[j] = GameObject.Find (label);
			j++;
		}
		
		//Default settings
		QualitySettings.currentLevel = QualityLevel.Fastest;
		setQualityGreen("Low");
		setLanguageGreen ("English");
		
		//Targets, which should be set as targets
		controlTarget = GameObject.Find ("ControlTarget");
		creditTarget  = GameObject.Find ("CreditTarget");
		qualityTarget = GameObject.Find ("QualityTarget");
		mainTarget 	  = GameObject.Find ("MainTarget");

		//Set disactive and active
		setAllActive (false, danishMenu);
		string[] controlsLabels = {"Tilbage","DanishMaterial"};
		setDisactive (controlsLabels, controls);
		string[] creditsLabels = {"Tilbage","DanishMaterial"};
		setDisactive (creditsLabels, credits);


		//Fading effect settings
		fadeOutTexture.color = new Color (fadeOutTexture.color.r, fadeOutTexture.color.g, fadeOutTexture.color.b, 0.5f);
		StartCoroutine (FadeIn (0.3f));
	}
	
	//Methods
	private void setLanguageGreen(string label)
	{
		// Every entry is reset to white first so that only the chosen language stays highlighted;
		// null entries from a label that was not found are skipped.
		foreach (GameObject obj in languageColor) 
		{
			if(obj != null)
			{
			obj.renderer.material.color = Color.white;
			}
		}
		// Each option exists twice, with and without the D prefix, so two indices are highlighted:
		// English uses 0 and 2, Danish uses 1 and 3. Any other label leaves everything white.
		if (label.Equals ("English")) {
			languageColor[0].renderer.material.color = Highlight;
			languageColor[2].renderer.material.color = Highlight;
		}
		if (label.Equals ("Danish")) {
			languageColor[1].renderer.material.color = Highlight;
			languageColor[3].renderer.material.color = Highlight;
		}
	}
	private void setQualityGreen(string label)
	{
		foreach (GameObject obj in qualityColor) 
		{
			if(obj != null)
			{
			obj.renderer.material.color = Color.white;
			}
		}
		// High, Medium and Low map to indices 0, 1 and 2, and their D-prefixed copies map to 3, 4
		// and 5.
		if (label.Equals ("High")) {
			qualityColor[0].renderer.material.color = Highlight;
			qualityColor[3].renderer.material.color = Highlight;
		}
		if (label.Equals ("Medium")) {
			qualityColor[1].renderer.material.color = Highlight;
			qualityColor[4].renderer.material.color = Highlight;
		}
		if (label.Equals ("Low")) {
			qualityColor[2].renderer.material.color = Highlight;
			qualityColor[5].renderer.material.color = Highlight;
		}
	}	
	private void setAllActive(bool all, GameObject[] menu)
	{
		foreach (GameObject obj in menu) 
		{
			if(obj!=null)
			{
				if(all)
				{
				obj.active = true;
				}else
				{
				obj.active = false;
				}
			}
		}
	}
	
	/// <summary>
	/// For each label, the break means only the first child with that exact name is switched off.
	/// </summary>
	private void setDisactive(string[] labels, GameObject[] menu)
	{
		foreach (string label in labels) 
		{
			foreach (GameObject obj in menu) 
			{
				if(obj != null && obj.name.Equals (label))
				{
				obj.active = false;
				break;
				}
				
			}
		}
	}
	
	private GameObject[] findObjs(string name)
	{
		// Holds at most ten children of the named root object, and unused slots stay null. The
		// root must exist, because its transform is read directly.
		GameObject[] gameObjs = new GameObject[10];
		int index = 0;
		Transform	 parentTransform = (GameObject.Find (name)).transform; 
		foreach(Transform child in parentTransform)
		{			
			gameObjs[index] = child.gameObject;
			index++;
		}
		return gameObjs;
		
	}
	//Moving the camera between the menu situations
	private void move(GameObject target, ref bool direction)
	{
		// The camera counts as arrived when it is within 0.01 units, and from then on neither its
		// position nor the flag is touched.
		if (Vector3.Distance (this.transform.position, target.transform.position) > 0.01f)
		{
			if(direction == true)
			{
				running = true;
				// Slerp with t = deltaTime × 1.2 closes a fixed share of the remaining gap each
				// frame, which gives an ease-out. At 60 fps t ≈ 0.02, so about 2% of the distance
				// is closed per frame.
				this.transform.position = Vector3.Slerp (transform.position, target.transform.position, Time.deltaTime*1.2f);
				this.transform.rotation = Quaternion.Lerp (transform.rotation, target.transform.rotation, Time.deltaTime*0.6f);
				// On arrival the ref flag is cleared so later frames skip this target, and running
				// drops to false so Update can take the next command.
				if (Vector3.Distance (this.transform.position, target.transform.position) <= 0.01f)
				{
					if(direction)
					{
					direction = false;
					running = false;              
				}
				}
			}	
		}
	}
			
	// Update is called once per frame
	void Update () 
	{
		//Move controlTarget
		move (controlTarget, ref MainToCon);
		move (mainTarget, ref ConToMain);
		//Move creditTarget
		move (creditTarget, ref MainToCre);
		move (mainTarget, ref CreToMain);
		//Move qualityTarget
		move (qualityTarget, ref MainToQua);
		move (mainTarget, ref QuaToMain);
		
		//For all chooses
		if (running == false) 
		{
			// The play branches do not reset number, so they run every frame. The begunLoading
			// guard makes the repeated LoadCutScene starts return at once. The EnglishFlag object
			// is kept across the scene load.
			if(number == 1) //EnglishPlay
			{
                DontDestroyOnLoad(GameObject.Find("EnglishFlag"));
				StartCoroutine (FadeOutToBlack ());
				StartCoroutine(LoadCutScene());
			}
			if(number == 7) //DanishPlay
			{
				StartCoroutine (FadeOutToBlack ());
				StartCoroutine(LoadCutScene());
			}
			if(number == 4)//Exit
			{
				Application.Quit();	
			}
		    if(number == 5) //English
		    {
			setAllActive (true, englishMenu);
			setAllActive (false, danishMenu);
			setAllActive (true, settings);
			setAllActive (false, indstillinger);
			setLanguageGreen("English");
			number = 0;
		    }
			if(number == 6) //Danish
			{
				setAllActive (false, englishMenu);
				setAllActive (true, danishMenu);
				setAllActive (false, settings);
				setAllActive (true, indstillinger);
				setLanguageGreen ("Danish");
				number = 0;
			}
			// Controls and credits show the whole group, then hide the two children named in
			// labels: the English commands hide Tilbage and DanishMaterial, the Danish ones hide
			// Back and EnglishMaterial.
			if(number == 3)//Controls (English)
		    {
				number = 0;
				MainToCon =true;
				setAllActive(true, controls);
				string[] labels = {"Tilbage","DanishMaterial"};
				setDisactive (labels, controls);
		    }
			if(number == 9)//Controls (Danish)
		    {
				number = 0;
				MainToCon =true;
				setAllActive(true, controls);
				string[] labels = {"Back","EnglishMaterial"};
				setDisactive (labels, controls);
		    }
		    if(number == 10)//Controls -> Main
		    {
				  number = 0;
		  		  ConToMain = true;
			}
			if(number == 2) //Credits (English)
			{
				number = 0;
				MainToCre = true;
				setAllActive (true, credits);
				string[] labels = {"Tilbage","DanishMaterial"};
				setDisactive (labels, credits);
			}
			if(number == 8) //Credits (Danish)
			{
				number = 0;
				MainToCre = true;
				setAllActive (true, credits);
				string[] labels = {"Back","EnglishMaterial"};
				setDisactive (labels, credits);
			}
			if(number == 11) //Credits -> Main
			{
				number = 0;
				CreToMain = true;
			}
			if(number == 12) //Quality (English)
			{
				number = 0;
				MainToQua = true;
				setAllActive (true, settings);
				setAllActive (false, indstillinger);
		    }
			if(number == 13) //Quality (Danish)
			{
				number = 0;
				MainToQua = true;
				setAllActive (false, settings);
				setAllActive (true, indstillinger);
			}
			if(number == 14) //Quality -> Main
		    {
				number = 0;
				QuaToMain = true;
			}
			// Each quality choice sets the engine level and moves the highlight: High maps to
			// Fantastic, Medium to Good and Low to Fastest.
			if(number == 15) //Quality-> High
		    {
				number = 0;
				QualitySettings.currentLevel = QualityLevel.Fantastic;
				setQualityGreen("High");
			}
			if(number == 16) //Quality-> Medium
			{
				number = 0;
				QualitySettings.currentLevel = QualityLevel.Good;
				setQualityGreen("Medium");
			}
			if(number == 17) //Quality-> Low
		    {
				number = 0;
				QualitySettings.currentLevel = QualityLevel.Fastest;
				setQualityGreen("Low");
			}
		}
	}

	/// <summary>
	/// Set on the first run of LoadCutScene so that the cutscene is requested only once.
	/// </summary>
	private bool begunLoading = false;

	private IEnumerator LoadCutScene()
	{
		if (begunLoading)
		{
			yield break;
		}

		begunLoading = true;

		setAllActive (false, englishMenu);
		setAllActive (false, danishMenu);

		// If the level is not streamed in yet, a LoadingGUIText child, if found, shows progress
		// until it reaches 1. A progress of 0.425 is floored from 42.5 and reads Loading: 42%.
		if (!Application.CanStreamedLevelBeLoaded("First_Cutscene"))
		{
			var loadingGUITextTransform = transform.Find("LoadingGUIText");
			GUIText loadingGUIText = null;

			if (loadingGUITextTransform)
			{
				loadingGUIText = loadingGUITextTransform.GetComponent<GUIText>();
			}

			if (loadingGUIText)
			{
				loadingGUIText.enabled = true;
			}
			
			while (Application.GetStreamProgressForLevel("First_Cutscene") < 1)
			{
				if (loadingGUIText)
				{
					loadingGUIText.text = string.Format("Loading: {0:0}%", Mathf.FloorToInt(Application.GetStreamProgressForLevel("First_Cutscene") * 100));
				}
				yield return new WaitForEndOfFrame();
			}
			
			if (loadingGUIText)
			{
				loadingGUIText.enabled = false;
			}
		}

 		// The fade runs in its own coroutine while this one waits 1.2 seconds; after that the
 		// level loads asynchronously.
 		StartCoroutine(FadeOutToBlack());
		yield return StartCoroutine(WaitForFadeOut(1.2f));

		Application.LoadLevelAsync("First_Cutscene");
	}

	public IEnumerator WaitForFadeOut(float sec)
	{		
		yield return new WaitForSeconds(sec);
	}

	public IEnumerator FadeOutToBlack()
	{
		// Raises alpha by deltaTime × fadeOutSpeed each frame until it reaches 2/3. With a
		// fadeOutSpeed of 0 the loop never ends.
		while(fadeOutTexture.color.a < 0.6666667f)
		{
			fadeOutTexture.color = new Color (fadeOutTexture.color.r, fadeOutTexture.color.g, fadeOutTexture.color.b, fadeOutTexture.color.a + Time.deltaTime * fadeOutSpeed);
			yield return new  WaitForEndOfFrame();
		}
	} 
	public IEnumerator FadeIn(float fadeInSpeed)
	{
		// Runs until alpha is 0 or below, so the last step can overshoot below zero.
		while(fadeOutTexture.color.a > 0)
		{
			fadeOutTexture.color = new Color (fadeOutTexture.color.r, fadeOutTexture.color.g, fadeOutTexture.color.b, fadeOutTexture.color.a - Time.deltaTime * fadeInSpeed);
			yield return null;
		}
	} 
}
