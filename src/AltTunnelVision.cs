/*
 * Runs a timing minigame: the main camera's vignette pulses every pulseInterval physics steps, and
 * the player must press "Minigames" in a short window around the peak of every other pulse, marked
 * by a growing tint. Update only buffers presses. FixedUpdate advances the pulse, opens and closes
 * the window, and sends each press or unanswered window to Hitting or Missing. Missing raises
 * level toward 5, deepens the vignette and picks the next soundLevel clip; Hitting does the
 * reverse, and both schedule PlayLevelSound. Pulses and input run only while startGame is set,
 * usually through StartGame, and PauseGame's pauseGame is false.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class AltTunnelVision : Minigame {
	public bool gameOver;
	public Color tint;
	public bool startGame;
	public AudioClip startSound;
	public AudioClip missSound;
	public AudioClip hitSound;
	
	public float vigInc = 5;
	public int nrMisses = 20;
	private int level = 1;
	public int pulseInterval = 120;
	public int pulseSmoothness = 60; // in frames
	/// <summary>
	/// The window opens at step pulseSmoothness - greenThreshold of a pulse and closes at
	/// pulseSmoothness + greenThreshold; with 60 and 5 that is steps 55 to 65.
	/// </summary>
	public int greenThreshold = 5; // in frames
	public int pulseSpeed = 80;
	public float speedOfVignetteFadeOut = 10;
	
	private GameObject mainCamera;
	private int misses;
	private bool alreadyMissed;
	private bool missOnce = true;
	private int count;
	private bool pulse;
	private float fadeValue = 0.01f; // every frame the volume will be increased/descreased with this value (linear transition)
	public AudioClip[] soundLevel = new AudioClip[5];
	private AudioClip currentClip;
	public float levelVolume = 0.5f;
	public float startVolume = 0.5f;
	public float missVolume = 0.5f;
	public float hitVolume = 0.5f;
	private bool playHitSound = true;
	private Vignetting vig;
	private float defaultInt;
	private bool startGreen ;
	/// <summary>
	/// Flipped as each window closes, so windows alternate: at 0 the window is tinted and a press
	/// is a hit, and at 1 a press counts as a miss.
	/// </summary>
	private int greenCount;
	private bool pressedSpace;
	private bool pressedButton;
	private int pressFrame = -1;
	private bool missed;
	private float timeSpacePressed;
	private Color newColor;
	private PauseGame pausedGame;

	// Use this for initialization
	void Start () {
		if (startGame)
		{
			if (soundLevel.Length == 5 && startSound && missSound && hitSound)
			{
				AudioSource.PlayClipAtPoint(startSound, transform.position, startVolume);
				currentClip = soundLevel[0];
				Invoke("PlayLevelSound", startSound.length + 2);
				mainCamera = Camera.main.gameObject;
				if (!mainCamera)
				{
					Debug.Log ("main camera not found");
				}
				vig = mainCamera.GetComponent<Vignetting>();
				vig.enabled = true;
				defaultInt = vig.intensity;
				vig.intensity = 4;
				misses = 0;
				count = 0;
				level = 1;
				alreadyMissed = false;
				pulse = false;
				startGreen = false;
				greenCount = 0;
				missOnce = true;
				pressedSpace = false;
				pressedButton = false;
				pausedGame = GameObject.FindGameObjectWithTag("Player").GetComponent<PauseGame>();
			}
			else 
			{
				print ("sound clips have not been assigned correctly");
			}
		}
	}
	
	// A press counts once per rendered frame; one made in a frame without a physics step is
	// kept here for the next step.
	void Update ()
	{
		if (startGame && !pausedGame.pauseGame && Input.GetButtonDown("Minigames") && pressFrame != Time.frameCount) pressedButton = true;
	}
	
	void FixedUpdate () 
	{
		if (startGame && !pausedGame.pauseGame)
		{
			count++;
			if (!gameOver)
			{	
				missed = false;
				if (count == pulseInterval)
				{
					count = 0;
					pulse = true;
				}
				if (pulse)
				{
					if (count < pulseSmoothness)
					{
						// Rise speed grows with intensity in three bands. With a 0.02 s fixed step
						// and pulseSpeed 80, each step below 12 adds 0.08 * 0.02 * 80 = 0.128.
						if (vig.intensity < 12) vig.intensity += 0.08f * Time.fixedDeltaTime * pulseSpeed;
						else if (vig.intensity < 40) vig.intensity += 0.24f * Time.fixedDeltaTime * pulseSpeed;
						else vig.intensity += 0.4f * Time.fixedDeltaTime * pulseSpeed;
						if (count == pulseSmoothness - greenThreshold)
						{
							startGreen = true;
							pressedSpace = false;
							newColor = Color.black;
						}
					}
					else
					{
						// The pulse would end at count 2 * pulseSmoothness, but with the defaults
						// 120 and 60, count resets at 120 first, so pulse stays on and pulses run
						// back to back.
						if (count < 2 * pulseSmoothness)
						{
							if (vig.intensity < 12) vig.intensity -= 0.08f * Time.fixedDeltaTime * pulseSpeed;
							else if (vig.intensity < 40) vig.intensity -= 0.24f * Time.fixedDeltaTime * pulseSpeed;
							else vig.intensity -= 0.4f * Time.fixedDeltaTime * pulseSpeed;
						}
						else pulse = false;
						if (count == pulseSmoothness + greenThreshold)
						{
							startGreen = false;
							if (!pressedSpace) missOnce = true;
							greenCount++;
							if (greenCount == 2) greenCount = 0;
						}
					}
				}
				alreadyMissed = false;
				// sound hit allows for a 0.5s buffer
				if (Time.time - timeSpacePressed > 0.5f) playHitSound = true;
				
				// After a scoring window closes without a press, greenCount is 1 and this records
				// one miss; missOnce then blocks repeats until another window closes without a
				// press.
				if (!startGreen && greenCount == 1 && missOnce == true && !pressedSpace && !alreadyMissed)
				{
					// player missed
					Missing();
					alreadyMissed = true;
					missOnce = false;
				}
				// transition to green
				if (startGreen)
				{
					if (greenCount == 0)
					{
						newColor = Color.Lerp(newColor, tint, 0.04f);
						vig.tint = newColor;
					}
				}
				else
				{
					vig.tint = Color.black;
				}
				// key down
				if ((Input.GetButtonDown("Minigames") && pressFrame != Time.frameCount) || pressedButton)
				{
					// GetButtonDown stays true for the whole rendered frame, so storing the frame
					// stops one press from being scored again by a later physics step in that
					// frame or buffered again by Update.
					pressFrame = Time.frameCount;
					pressedButton = false;
					if (startGreen && greenCount == 0)
					{
						// player has pressed the key while we were green
						if (Time.fixedTime - timeSpacePressed < 1) playHitSound = false;
						else playHitSound = true;
						
						if (!alreadyMissed)
						{ 
							Hitting();
							alreadyMissed = true;
							pressedSpace = true;
							timeSpacePressed = Time.fixedTime;
						}
					} 
					else
					{
						if (!alreadyMissed)
						{ 
							if (Time.fixedTime - timeSpacePressed < 1) playHitSound = false;
							else playHitSound = true;
							
							Missing();
							alreadyMissed = true;
							pressedSpace = true;
							timeSpacePressed = Time.fixedTime;
						}
					}
					// Any press closes the window, so a second press in the same window is scored
					// as a miss.
					startGreen = false;
				}
			}
		}
	}
	
	/// <summary>
	/// level stays within 1 to 5, so soundLevel[level - 1] stays in range for the 5 clips Start
	/// requires; misses feeds GetCurrentWeight.
	/// </summary>
	void Missing()
	{
		FadeOut(audio.clip, audio.volume);
		audio.clip = missSound;
		FadeIn(audio.clip, 0, missVolume, false);
		if (level < 5)
		{
			++level;
			currentClip = soundLevel[level -1];
			vig.intensity += vigInc;
		}
		Invoke("PlayLevelSound", missSound.length + 0.5f);
		++misses;
		missed = true;
	}
	void Hitting()
	{
		// fade out current, fade in hit
		FadeOut(audio.clip, audio.volume);
		audio.clip = hitSound;
		FadeIn(audio.clip, 0, hitVolume, false);
		if ( level > 1)
		{
			--level;
			currentClip = soundLevel[level-1];
			vig.intensity -= vigInc;
		}
		Invoke("PlayLevelSound", hitSound.length);
	}
	void PlayLevelSound()
	{
		if (!gameOver)
		{
			// fade out hit and fade in level sound
			FadeOut(audio.clip, audio.volume);
			audio.clip = currentClip;
			FadeIn(audio.clip, 0, levelVolume, true);
			audio.loop = true;
		}
	}
	/// <summary>
	/// The recursion raises volume by fadeValue until it reaches targetVolume within this one call;
	/// going from 0 to 0.5 takes about 50 nested calls. A false playHitSound stops it at
	/// currentVolume.
	/// </summary>
	void FadeIn(AudioClip clip, float currentVolume, float targetVolume, bool loop)
	{
		if (!audio.isPlaying && startGame)
		{
			audio.Play();
			audio.loop = loop;
		}
		audio.volume = currentVolume;
		// fade-in the new sound effect using the fadeValue
		if (audio.volume < targetVolume && playHitSound)
		{
			audio.volume += fadeValue;
			FadeIn(clip, audio.volume, targetVolume, loop);
		}
	}
	void FadeOut(AudioClip clip, float currentVolume)
	{
		audio.volume = currentVolume;
		if (audio.volume > 0)
		{
			audio.volume -= fadeValue;
			FadeOut(clip, audio.volume);
		}
	}

	public override void StartGame()
	{
		startGame = true;
		gameOver = false;
		Start();
	}
	public override void StopGame()
	{
		audio.Stop();
		if (startGame)
		{
			StartCoroutine("FadeOutVignetting", defaultInt);
			StartCoroutine("fadeOutTint", Color.black);
		}
		startGame = false;
		vig.tint = Color.black;
	}
	public override bool DidLoose()
	{
		// missed is cleared at the start of every unpaused step, so this is true only until the
		// step after a miss.
		return missed;
	}
	/// <summary>
	/// Returns 60 once misses reaches nrMisses; otherwise 10 more per 5 misses, for example 12
	/// misses gives 25 + 2 * 10 = 45.
	/// </summary>
	public override int GetCurrentWeight()
	{
		if (misses >= nrMisses)
			return 60;//full strength
		return 25 + (misses / 5)*10;//medium strength
	}

	public IEnumerator fadeOutTint(Color color)
	{
		while (vig.tint.b > color.b)
		{
			vig.tint.r -= Time.fixedDeltaTime * speedOfVignetteFadeOut;
			vig.tint.g -= Time.fixedDeltaTime * speedOfVignetteFadeOut;
			vig.tint.b -= Time.fixedDeltaTime * speedOfVignetteFadeOut;
			yield return null;
		}
	}
	public IEnumerator FadeOutVignetting (float endValue) 
	{
		while(vig.intensity > endValue)
		{
			// Drops by fixedDeltaTime * speedOfVignetteFadeOut per rendered frame, for example
			// 0.02 * 10 = 0.2.
			vig.intensity -= Time.fixedDeltaTime * speedOfVignetteFadeOut;
			yield return null;
		}
	}
}
