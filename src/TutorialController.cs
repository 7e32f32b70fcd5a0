/*
 * Shows one tutorial message at a time in a GUIText. Each event picks a localized string, stops
 * any running fade and starts a fade coroutine that may wait, fades the text in, holds it and
 * fades it out. Awake keeps the Inspector strings as the English set and picks English or Danish
 * by whether an EnglishFlag object exists. A minigame start chains a second fade that later shows
 * the exit text, and looking out of the window shows a last message and turns the component off.
 */
using UnityEngine;
using System.Collections;

public class TutorialController : MonoBehaviour {

    public float fadeInSpeed; // how fast the instruction words fade in
    public float fadeOutSpeed; // how fast the instruction words fade out
    public float displayTime; // how long instructions remain on screen after they have faded in
    private GUIText TextObject; // a reference to the GUI text

    #region Strings
    public string Menu;
    public string Door;
    public string LockDoor;
    public string Hide;
    public string QELean;
    public string Sneak;
    public string SneakHint;
    public string Run;
    public string RunHint;
    public string Standing;
    public string Lying;
    public string ExitMinigame;
    public string Diversion;
    public string LightSwitch;
    public string Closet;
    public string Warden;
    public string Out;
    #endregion

    #region Danish String selectors
    public string Menu_danish;
    public string Door_danish;
    public string LockDoor_danish;
    public string Hide_danish;
    public string QELean_danish;
    public string Sneak_danish;
    public string SneakHint_danish;
    public string Run_danish;
    public string RunHint_danish;
    public string Standing_danish;
    public string Lying_danish;
    public string ExitMinigame_danish;
    public string Diversion_danish;
    public string LightSwitch_danish;
    public string Closet_danish;
    public string Warden_danish;
    public string Out_danish;
    #endregion

    #region English String selectors
    private string Menu_english;
    private string Door_english;
    private string LockDoor_english;
    private string Hide_english;
    private string QELean_english;
    private string Sneak_english;
    private string SneakHint_english;
    private string Run_english;
    private string RunHint_english;
    private string Standing_english;
    private string Lying_english;
    private string ExitMinigame_english;
    private string Diversion_english;
    private string LightSwitch_english;
    private string Closet_english;
    private string Warden_english;
    private string Out_english;
    #endregion

    /// <summary>
    /// Carries the text alpha between frames; every fade resets it to 0 before fading in.
    /// </summary>
    private Color textColor;

    /// <summary>
    /// Set by StartMinigame. It makes the next fade wait 2 s first and, once that fade ends, queue
    /// the exit message.
    /// </summary>
    private bool beginMinigame;
    /// <summary>
    /// Lets LookWindow act only once.
    /// </summary>
    private bool look;
    /// <summary>
    /// Set when a minigame fade ends; the next fade waits 5 s and then swaps in the ExitMinigame
    /// text.
    /// </summary>
    private bool exitMinigame;
    /// <summary>
    /// sneakShown arms the Sneak button check in Update, and sneakHintShown limits the hint to a
    /// single showing.
    /// </summary>
    private bool sneakShown;
    private bool sneakHintShown;

    private GameObject englishFlag;

    void Awake()
    {
        #region English String variables
        // These copies must be taken before SetLanguage runs. SetLanguage overwrites the public
        // fields, and these copies are the only way back to the English text.
        Menu_english        = Menu;
        Door_english        = Door;
        LockDoor_english    = LockDoor;
        Hide_english        = Hide;
        QELean_english      = QELean;
        Sneak_english       = Sneak;
        SneakHint_english   = SneakHint;
        Run_english         = Run;
        RunHint_english     = RunHint;
        Standing_english    = Standing;
        Lying_english       = Lying;
        ExitMinigame_english = ExitMinigame;
        Diversion_english   = Diversion;
        LightSwitch_english = LightSwitch;
        Closet_english      = Closet;
        Warden_english      = Warden;
        Out_english         = Out; 
        #endregion

        englishFlag = GameObject.Find("EnglishFlag");

        /* if there is no button it is danish */
        if (englishFlag == null)
        {
            SetLanguage("Danish");
        }
        else
        {
            SetLanguage("English");
        }
    }

    /// <summary>
    /// Any value other than Danish or English leaves the strings unchanged. Text already on screen
    /// only changes when the next message is assigned.
    /// </summary>
    public void SetLanguage(string language)
    {

        if (language == "Danish")
        {
            Menu        = Menu_danish;
            Door        = Door_danish;
            LockDoor    = LockDoor_danish;
            Hide        = Hide_danish;
            QELean      = QELean_danish;
            Sneak       = Sneak_danish;
            SneakHint   = SneakHint_danish;
            Run         = Run_danish;
            RunHint     = RunHint_danish;
            Standing    = Standing_danish;
            Lying       = Lying_danish;
            ExitMinigame = ExitMinigame_danish;
            Diversion   = Diversion_danish;
            LightSwitch = LightSwitch_danish;
            Closet      = Closet_danish;
            Warden      = Warden_danish;
            Out         = Out_danish;
        }
        if (language == "English")
        {
            Menu        = Menu_english;
            Door        = Door_english;
            LockDoor    = LockDoor_english;
            Hide        = Hide_english;
            QELean      = QELean_english;
            Sneak       = Sneak_english;
            SneakHint   = SneakHint_english;
            Run         = Run_english;
            RunHint     = RunHint_english;
            Standing    = Standing_english;
            Lying       = Lying_english;
            ExitMinigame = ExitMinigame_english;
            Diversion   = Diversion_english;
            LightSwitch = LightSwitch_english;
            Closet      = Closet_english;
            Warden      = Warden_english;
            Out         = Out_english;
        }
    }

	// Use this for initialization
	void Start ()
    {
        GameObject go = GameObject.Find("TutorialText");

        // is it assigned
        TextObject = null;
        if (go)
        {
            TextObject = go.GetComponent<GUIText>();
        }

        // turn off script if no go
        if (!TextObject)
        {
            Debug.LogWarning("No GUI Text reference, disactive tutorial controller");
            enabled = false;
            return;
        }

        // Moves the text down by 38% of the screen height, for example 380 pixels on a
        // 1000-pixel-high screen.
        TextObject.pixelOffset = new Vector2(0, - Screen.height * 0.38f);
        // The colour comes from the text material, and later fades write alpha back into that
        // material.
        textColor = TextObject.material.color;

        // Store instructions in object
        TextObject.text = Menu;

        // Start the fade in
        StartCoroutine(fade());
	}
	
	// Update is called once per frame
	void Update () {
        // Only after the Sneak message has shown does holding the Sneak button replace the current
        // text with the hint.
        if (sneakShown && Input.GetButton("Sneak") && sneakHintShown == false)
        {
            // Stopping every coroutine first keeps two fades from writing the same alpha at once.
            StopAllCoroutines();
            TextObject.text = SneakHint;
            StartCoroutine(fade());
            sneakHintShown = true;
        }
	}

    /// <summary>
    /// Reached through SendMessage from a trigger object, whose name picks the message. Most
    /// branches deactivate the trigger so it fires once, but Lock Door Trigger and WardenRun stay
    /// active and can show their text again. A name matching no branch does nothing.
    /// </summary>
    public void TutorialEvent(GameObject trigger)
    {
        if (!enabled)
        {
            return;
        }
        if (trigger.gameObject.name == "Sneak Trigger")
        {
            StopAllCoroutines();
            TextObject.text = Sneak;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
            // Arms the Sneak hint check in Update.
            sneakShown = true;
        }
        if (trigger.gameObject.name == "Run Trigger")
        {
            StopAllCoroutines();
            TextObject.text = Run;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
        }
        if (trigger.gameObject.name == "Run Hint")
        {
            StopAllCoroutines();
            TextObject.text = RunHint;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
        }
        if (trigger.gameObject.name == "Door Trigger")
        {
            StopAllCoroutines();
            TextObject.text = Door;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
        }
        if (trigger.gameObject.name == "Lock Door Trigger")
        {
            StopAllCoroutines();
            TextObject.text = LockDoor;
            StartCoroutine(fade());
        }
        if (trigger.gameObject.name == "Light Switch Trigger")
        {
            StopAllCoroutines();
            TextObject.text = LightSwitch;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
        }
        if (trigger.gameObject.name == "Hide Trigger")
        {
            StopAllCoroutines();
            TextObject.text = Hide;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
        }
        if (trigger.gameObject.name == "Closet Trigger")
        {
            StopAllCoroutines();
            TextObject.text = Closet;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
        }
        if (trigger.gameObject.name == "WardenRun")
        {
            StopAllCoroutines();
            TextObject.text = Warden;
            StartCoroutine(fade());
        }
        if (trigger.gameObject.name == "Lean Trigger")
        {
            StopAllCoroutines();
            TextObject.text = QELean;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
        }
        if (trigger.gameObject.name == "Diversion Trigger")
        {
            StopAllCoroutines();
            TextObject.text = Diversion;
            StartCoroutine(fade());
            trigger.gameObject.active = false;
        }
    }
    
    /// <summary>
    /// StopAllCoroutines also cancels a pending exit-message fade from an earlier minigame. A type
    /// other than Standing or Lying still sets beginMinigame but starts no fade, so the flag
    /// applies to whatever message comes next.
    /// </summary>
    public void StartMinigame(string type)
    {
        if (!enabled)
        {
            return;
        }

        StopAllCoroutines();

        beginMinigame = true;

        if (type == "Standing")
        {
            StopAllCoroutines();
            TextObject.text = Standing;
            StartCoroutine(fade());
        }
        if (type == "Lying")
        {
            StopAllCoroutines();
            TextObject.text = Lying;
            StartCoroutine(fade());
        }
    }

    /// <summary>
    /// Shows the Out message once, then disables the component. The fade already started keeps
    /// running, because disabling a MonoBehaviour does not stop its coroutines, while Update and
    /// later event calls do nothing.
    /// </summary>
    public void LookWindow()
    {
        if (!enabled)
        {
            return;
        }
        if (!look)
        {
            StopAllCoroutines();
            TextObject.text = Out;
            StartCoroutine(fade());
            look = true;
            enabled = false;
        }
    }

    /// <summary>
    /// Each run hides the text, may wait, then raises alpha from 0 to just above 1.1: about 2.2 s
    /// at fadeInSpeed 0.5. After that the text holds for displayTime and fades out.
    /// </summary>
    IEnumerator fade()
    {
        // hide the GUI text
        textColor.a = 0;
        TextObject.material.color = textColor;

        // The 5 s wait and the text swap come before the fade-in, so the exit message appears 5 s
        // after the minigame message has faded out.
        if (exitMinigame)
        {
            yield return new WaitForSeconds(5);
            TextObject.text = ExitMinigame;
            exitMinigame = false;
        }

        // A minigame message is delayed 2 s. The font size set after this is Screen.width / 50 in
        // integer math, clamped to 18..35: 1280 gives 25, 800 gives 16 raised to 18, and 1920
        // gives 38 cut to 35.
        if (beginMinigame)
        {
            yield return new WaitForSeconds(2);
        }


        //Resizing Text to fit screen
        TextObject.fontSize = Mathf.Clamp(Screen.width / 50, 18, 35);  


        // fade in
        while (textColor.a < 1.1f && textColor.a >= 0)
        {
            // increase colors alpha
            textColor.a += fadeInSpeed * Time.deltaTime;
            // change actual color
            TextObject.material.color = textColor;
            // wait
            yield return null;
        }

        // display text 
        yield return new WaitForSeconds(displayTime);
        // Fades until alpha drops below -0.1, about 2.4 s from 1.1 at fadeOutSpeed 0.5.
        while (textColor.a > -0.1f)
        {
            // decrease colors alpha
            textColor.a -= fadeOutSpeed * Time.deltaTime;
            // change actual color
            TextObject.material.color = textColor;
            // wait
            yield return null;
        }

        // A minigame message chains one more fade for the exit text. Clearing beginMinigame first
        // keeps that second fade from chaining again.
        if (beginMinigame)
        {
            exitMinigame = true;
            beginMinigame = false;
            StartCoroutine(fade());
        }
    }
}
