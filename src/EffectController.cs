/*
 * Drives the drug-level screen and sound effects on the player. Each frame while PlayerState is
 * normal, it reads the current drug level and turns on that level's effects once. At levels 2 and
 * 3 it also runs timed random dizziness spells and blackouts rolled when the player stops sneaking
 * or running. Effects are camera components switched by enabled, or child controller objects
 * switched by active. Timed spells and blackouts are scheduled with Invoke and share
 * canPlayEffect, which blocks a new blackout while either is running. With ManuallyControlEffects
 * set, the inspector flags override the four effects every frame.
 */
using UnityEngine;

public class EffectController : MonoBehaviour {
	
	public AudioClip drugLevel1;
	public AudioClip drugLevel2;
	public AudioClip drugLevel3;
	
	public enum Effect {dizzy, blind, twirl, motion}
	
	public float vortexEffect1;
	public float vortexEffect2;
	public float vortexEffect3;
	public float vortexSpeed1;
	public float vortexSpeed2;
	public float vortexSpeed3;
	
	public float randomDizzyness2Lower;
	public float randomDizzyness2Upper;
	
	public float randomDizzyness3Lower;
	public float randomDizzyness3Upper;
	
	public float randomDizzynessDurationLower;
	public float randomDizzynessDurationUpper;
	
	private float currentDizzyDuration;
	
	private MonoBehaviour effect;
	public float allowedMinWardenDistance = 10.0f;
	public float startRandomEffectAfter = 3.0f;
	/// <summary>
	/// Clamped to 0–10 in Start. A blackout fires when Random.Range(0, probability) returns 0, so
	/// 10 gives one chance in ten, and 0 or 1 fires every time.
	/// </summary>
	public int probability = 10;
	public float randomBlackOutDuration = 3.0f;
	public float startSneakMotionBlurAfter = 8.0f;
	public float increaseSneakingBlur = 0.001f;
	
	public float dizzynessWeight2;
	public float dizzynessWeight3;
	public float dizzynessFadeInDuration;
	
	SoundManager soundman;
	HideController hideController;
	Transform controller;
	Transform dizzy;
	Transform blind;
	BlackScreen black;
	VortexEffect twirl;
	MotionBlur motionBlur;
	BlurryMovement movementBlur;
	/// <summary>
	/// Blur amount read from MotionBlur in Start, restored whenever the player is not sneaking at
	/// level 3.
	/// </summary>
	float startBlurAmount;
	float sneakTimer;
	/// <summary>
	/// Seconds since the current sneak or run began; sneak and run share this one timer.
	/// </summary>
	float randomEffectTimer;
	
	private bool canPlayEffect = true;
	
	public bool ManuallyControlEffects;
	
	public bool dizzynessActive;
	public bool blindnessActive;
	public bool twirlActive;
	public bool motionBlurActive;
	
	bool isSneaking;
	bool isRunning;
	bool state1Enabled;
	bool state2Enabled;
	bool state3Enabled;
	
	/// <summary>
	/// True while a dizziness spell is scheduled or playing, so CalculateRandomDizzyness schedules
	/// only one at a time.
	/// </summary>
	bool waitForEndDizzy;
	
	// Use this for initialization
	void Start () {
		probability = Mathf.Clamp(probability,0,10);
		hideController = GetComponent<HideController>();
		dizzy = transform.FindChild("Dizzyness animation control");
		dizzy.GetComponent<DizzyAnimationHandler>().dizzyFadeIn = dizzynessFadeInDuration;
		blind = transform.FindChild("Blinding Effect Controller");
		black = Camera.main.GetComponent<BlackScreen>();
		twirl = Camera.main.GetComponent<VortexEffect>();
		motionBlur = Camera.main.GetComponent<MotionBlur>();
		movementBlur = Camera.main.GetComponent<BlurryMovement>();
		GameObject ambi = GameObject.Find("AmbientSoundManager");
		if (ambi != null) {
			soundman = ambi.GetComponent<SoundManager>();
		}
		// Saved so RandomSneakBlur can return to it after the sneaking buildup.
		startBlurAmount = motionBlur.blurAmount;
		
		// Runs after all lookups above, since each StopEffect branch dereferences one of them;
		// every effect starts switched off.
		StopAllEffects();
	}
	
	// Update is called once per frame
	void Update () {
		// Drug effects advance only while the player is in the normal state, not caught, hiding or
		// looking.
		if (PlayerState.Instance.currentState == PlayerState.State.normal) {
			CheckState();
		}
		
		if (ManuallyControlEffects) {
			CheckEffectsEnabled();
		}
		
	}
	
	/// <summary>
	/// Each level's setup runs once, guarded by its flag, and reapplies the lower levels first, so
	/// jumping straight from 0 to 3 still turns on the level 1 and 2 effects; the per-frame work
	/// for levels 2 and 3 keeps running every frame after that.
	/// </summary>
	void CheckState () {
		switch ((int)PlayerState.Instance.currentDrugLevel) {
			case 0 : {
				break;
			}
			
			case 1 : {
				if (!state1Enabled) {
					EnableLevel1();
					PlaySound(drugLevel1);
					state1Enabled = true;	
				}
				break;
			}
			
			case 2 : {
				if(!state2Enabled) {
					EnableLevel1();
					EnableLevel2();
					PlaySound(drugLevel2);
					state2Enabled = true;
				}
				SneakEffectControl();
				CalculateRandomDizzyness(randomDizzyness2Lower, randomDizzyness2Upper);
				break;
			}
			
			case 3 : {
				if (!state3Enabled) {
					EnableLevel1();
					EnableLevel2();
					EnableLevel3();
					PlaySound(drugLevel3);
					state3Enabled = true;
				}
				SneakEffectControl();
				RandomSneakBlur();	
				RunEffectControl();
				CalculateRandomDizzyness(randomDizzyness3Lower, randomDizzyness3Upper);
				break;
			}
		}
	}
	
	void EnableLevel1() {
		// These vortex values are overwritten by EnableLevel2 and EnableLevel3 when those run
		// after this.
		PlayEffect(EffectController.Effect.twirl);
		twirl.effect = vortexEffect1;
		twirl.speed = vortexSpeed1;
		PlayEffect(EffectController.Effect.blind);	
	}
	
	void EnableLevel2() {
		PlayEffect(EffectController.Effect.motion);
		twirl.effect = vortexEffect2;
		twirl.speed = vortexSpeed2;
		dizzy.GetComponent<DizzyAnimationHandler>().dizzyWeight = dizzynessWeight2;
		
	}
	
	void EnableLevel3() {
		twirl.effect = vortexEffect3;
		twirl.speed = vortexSpeed3;
		dizzy.GetComponent<DizzyAnimationHandler>().dizzyWeight = dizzynessWeight3;
		// Drops a spell scheduled with level 2 timing and clears the gate, so the next
		// CalculateRandomDizzyness call reschedules with the level 3 range.
		CancelInvoke("RandomDizzyness");
		waitForEndDizzy = false;
	}
	
	void StopAllEffects() {
		StopEffect(EffectController.Effect.dizzy);
		StopEffect(EffectController.Effect.blind);
		StopEffect(EffectController.Effect.motion);
		StopEffect(EffectController.Effect.twirl);
	}
	
	void PlaySound(AudioClip clip) {
		if (soundman != null) {
			soundman.PlaySound(clip.name);
		}
	}
	
	void CheckEffectsEnabled(){
		//dizziness
		if (dizzynessActive && !dizzy.gameObject.active) {
			dizzy.gameObject.active = true;	
		} else if (!dizzynessActive && dizzy.gameObject.active) {
			dizzy.gameObject.active = false;
		}
		//blindness
		if (blindnessActive && !blind.gameObject.active) {
			blind.gameObject.active = true;	
		} else if (!blindnessActive && blind.gameObject.active) {
			blind.gameObject.active = false;
		}
		//twirl
		if (twirlActive && !twirl.enabled) {
			twirl.enabled = true;	
		} else if (!twirlActive && twirl.enabled) {
			twirl.enabled = false;
		}
		//motion blur
		if (motionBlurActive && !motionBlur.enabled) {
			motionBlur.enabled = true;
			movementBlur.enabled = true;
		} else if (!motionBlurActive && motionBlur.enabled) {
			motionBlur.enabled = false;
			movementBlur.enabled = false;
		}
		
	}
	/// <summary>
	/// Example: with lower 5, upper 10 and duration bounds 2 and 4, a spell might start 7 s later
	/// and last 3 s; StopCurrentController then clears waitForEndDizzy and the next call schedules
	/// another.
	/// </summary>
	void CalculateRandomDizzyness (float lower, float upper) {
		if (!waitForEndDizzy) {
			currentDizzyDuration = Random.Range(randomDizzynessDurationLower, randomDizzynessDurationUpper);
			Invoke("RandomDizzyness", Random.Range(lower, upper));
			waitForEndDizzy = true;
		}
			
	}
	
	void RandomDizzyness () {
		TempEnableController(dizzy, currentDizzyDuration);
	}
	
	void SneakEffectControl () {
		// Entering sneak restarts both timers; while the flag stays set, even after switching to
		// run, time keeps accumulating.
		if (PlayerState.Instance.currentMovement == PlayerState.MovementState.sneak  && !isSneaking) {
			isSneaking = true;
			sneakTimer = 0.0f;
			randomEffectTimer = 0.0f;
		} else if (isSneaking) {
			randomEffectTimer += Time.deltaTime;
		}
		// The flag drops only once the player walks or stands idle, which is also the one moment a
		// blackout can be rolled.
		isSneaking = RandomCameraEffect(PlayerState.MovementState.sneak, isSneaking);
	}
	
	void RunEffectControl () {
		// Starting to run restarts the shared randomEffectTimer, even if a sneak was already being
		// timed.
		if (PlayerState.Instance.currentMovement == PlayerState.MovementState.run  && !isRunning) {
			isRunning = true;
			randomEffectTimer = 0.0f;
		} else if (isRunning) {
			randomEffectTimer += Time.deltaTime;
		}
		isRunning = RandomCameraEffect(PlayerState.MovementState.run, isRunning);
	}
	
	void RandomSneakBlur () {
		if (isSneaking) {
			sneakTimer += Time.deltaTime;
			// The increase is per frame, not scaled by time: 0.001 at 60 frames per second adds
			// 0.06 each second.
			if (sneakTimer > startSneakMotionBlurAfter) {
				motionBlur.blurAmount += increaseSneakingBlur;	
			}
		} else if (!isSneaking) {
			motionBlur.blurAmount = startBlurAmount;
		}
	}
	
	/// <summary>
	/// Returns the updated movement flag: unchanged while the player moves some other way, false on
	/// walk or idle. Example: sneaking 5 s with startRandomEffectAfter 3 and probability 10, then
	/// walking, gives a single 1-in-10 roll.
	/// </summary>
	bool RandomCameraEffect (PlayerState.MovementState stateToCheck, bool wasInMovement) {

		if (PlayerState.Instance.currentMovement == PlayerState.MovementState.walk || PlayerState.Instance.currentMovement == PlayerState.MovementState.idle) {
			if (wasInMovement) {
				wasInMovement = false;
				if ((randomEffectTimer > startRandomEffectAfter) && (Random.Range(0,probability) == 0) && (canPlayEffect)) {
					BlackOut();
				}
			}
		} 
		return wasInMovement;
	}
	
	void BlackOut () {
		bool canEnable = true;
		// Any warden closer than allowedMinWardenDistance cancels this blackout outright; it is
		// not retried.
		foreach (GameObject warden in hideController.listOfWardens) {
			if (Vector3.Distance(warden.transform.position, transform.position) < allowedMinWardenDistance) {
				canEnable = false;
				break;
			}	
		}
		
		if (canEnable) {
			TempPlayEffect(black, randomBlackOutDuration);
		}
	}
	//-----START TEMP CONTROLLER---//
	public void TempEnableController (Transform controller, float duration) {
		// Stored so StopCurrentController knows what to switch off; a zero or negative duration
		// leaves the object on with no scheduled stop.
		this.controller = controller;
       	this.controller.gameObject.active = true;
		if (duration > 0.0f) {
			canPlayEffect = false;
			Invoke("StopCurrentController", duration);
		}
	}
	
	public void StopCurrentController () {
		canPlayEffect = true;
		controller.gameObject.active = false;
		// Clearing this re-arms CalculateRandomDizzyness for the next spell.
		waitForEndDizzy = false;
	}
	//--------- END TEMP CONTROLLER-------//
	
	//--------START TEMP EFFECT-------//
	public void TempPlayEffect (MonoBehaviour effectScript, float duration) {
		// Only one temporary effect runs at a time: the previous one is switched off before the
		// new one is enabled.
		if (effect != null) {
			effect.enabled = false;	
		}
		effect = effectScript;
		effect.enabled = true;
		if (duration > 0.0f) {
			canPlayEffect = false;
			Invoke("StopCurrentEffect", duration);
		}
	}
	
	public void StopCurrentEffect () {
		canPlayEffect = true;
		effect.enabled = false;
	}
	//-------END TEMP EFFECT----//
	
	//-------ENABLE/DISABLE EFFECTS-----//
	public void PlayEffect (Effect effect) {
		switch (effect) {
			case Effect.blind : {
				blind.gameObject.active = true;
				break;
			}
			case Effect.dizzy : {
				dizzy.gameObject.active = true;
				break;
			}
			case Effect.motion : {
				motionBlur.enabled = true;
				movementBlur.enabled = true;
				break;
			}
			case Effect.twirl : {
				twirl.enabled = true;
				break;
			}
		}
	}
	
	public void StopEffect (Effect effect) {
		switch (effect) {
			case Effect.blind : {
				blind.gameObject.active = false;
				break;
			}
			case Effect.dizzy : {
				dizzy.gameObject.active = false;
				break;
			}
			case Effect.motion : {
				motionBlur.enabled = false;
				movementBlur.enabled = false;
				break;
			}
			case Effect.twirl : {
				twirl.enabled = false;
				break;
			}
		}
	}
	//-------ENABLE/DISABLE EFFECTS------//
}
