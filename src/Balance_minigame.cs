/*
 * A tilt-balance minigame. While enabled, each physics step adds a torque that pushes a balance
 * object further the way it leans. Holding the "Minigames" button adds a counter-torque that grows
 * the longer the button is held. The tilt between the balance's up and the player's up sets the
 * vignette intensity and decides the loss. The alert weight rises while the tilt is past
 * looseAngle and falls while it is inside, with each step spaced by Invoke timers. Awake must
 * cache the scene references before StartGame hands the camera to the balance, and StopGame hands
 * it back.
 */
using UnityEngine;

public class Balance_minigame : Minigame
{
	
	/// <summary>
	/// Scales the counter-torque while the button is held; with a 0.02 s step and power 40, the
	/// unit push becomes (0,0,0.8) before pushPower multiplies it.
	/// </summary>
	public float power = 40.0f;
	public float pushPower = 3.0f;                       
	public float pushPowerIncrease = 1.0f;
	/// <summary>
	/// Tilt in degrees, compared with Vector3.Angle, at or beyond which the player counts as
	/// losing.
	/// </summary>
	public float looseAngle = 45.0f;
	/// <summary>
	/// Amount added to alertWeight per step while losing; the result is clamped to 25..60.
	/// </summary>
	public int IncreaseAlertWeight = 10;
	public int decreaseAlertWeight = 5;
	/// <summary>
	/// Seconds before the next increase may happen, passed to Invoke; at the defaults the weight
	/// can rise by 10 once per second.
	/// </summary>
	public float increaseAlertWeightSpeed = 1.0f;
	public float decreaseAlertWeightSpeed = 3.0f;

	public float failSoundVolume = 1.0f;
	public float goodSoundVolume = 0.1f;

	/// <summary>
	/// Frames between vignette pulses, tested as Time.frameCount modulo this value.
	/// </summary>
	public int pulseInterval = 40;
	/// <summary>
	/// Number of physics steps a pulse spends rising, and the same number falling.
	/// </summary>
	public int pulseSmoothness = 20;
	public float vigInc = 0.25f;
	public float vigDec = 0.1f;
	public float fadeInDuration = 1.5f;
	public int pulseSpeed =50;
	public AudioClip [] failSounds;
	public AudioClip goodSound;

	private float defaultVigInt;
	/// <summary>
	/// Starts at 25, the lower bound of the clamp in IncreaseWeight and DecreaseWeight.
	/// </summary>
	private int alertWeight = 25;
	                                                     
	private Vector3 startRotation = Vector3.zero;
	private float shakeInterval = 10.0f;
	private Vector3 force = Vector3.zero;

	private CharacterMotor characterMotor;
	private CameraController camController;
	private int count;
	private bool pulse;
	private Vignetting vig;
	
	private Transform balanceComponent;
	private Transform animationComponent;
	private Vector3 originalBalancePosition;
	private Vector3 originalAnimationPosition;
	private Transform player;
	private Transform tempParent;
	private Vector3 tempPosition;
	private bool isEnabled;
	private float originalPushPower;
	private bool didLoose;
	/// <summary>
	/// Set by each weight change and cleared by the matching Invoke, so weight changes are
	/// rate-limited rather than applied every step.
	/// </summary>
	private bool increaseWait;
	private bool decreaseWait;
	private float originalVigInt;
	private float startTime;
	private float endTime;
	private AudioSource mainSound;
	private AudioSource failSound;
	private CameraController.RotationAxes startAxes;



	void Awake() 
	{
		// Captured before StartGame reparents the camera, so StopGame can restore the view
		// rotation.
		startRotation = Camera.main.transform.localEulerAngles;
		player = GameObject.FindGameObjectWithTag("Player").transform;
		// GameObject.Find only returns active objects, so the balance must be active in the scene
		// at load; it is hidden right after its position and first child are cached.
		balanceComponent = GameObject.Find("Balance_component").transform;
		originalBalancePosition = balanceComponent.localPosition;
		animationComponent = balanceComponent.GetChild(0);
		balanceComponent.gameObject.active = false;
		characterMotor = player.GetComponent<CharacterMotor>();
		camController = Camera.main.GetComponent<CameraController>();
	    originalAnimationPosition = animationComponent.localPosition;
		originalPushPower = pushPower;
		force = Vector3.forward;
		vig = Camera.main.GetComponent<Vignetting>();
		defaultVigInt = vig.intensity;

		// Needs two AudioSources in component order: the first loops the good clip, and the second
		// plays one-shot fail clips.
		var sources = GetComponents<AudioSource>();
		mainSound = sources[0];
		failSound = sources[1];
		mainSound.loop = true;
		failSound.loop = false;
		mainSound.clip = goodSound;
	}
	                                                            
																
	void Start () {
		

	}



	void Update () 
	{
		
	}

	void FixedUpdate()
	{
		if(isEnabled == true)
		{                                                                                                                                                



			count++;
			// The counter restarts when the frame number is a multiple of pulseInterval; with 40
			// and pulseSmoothness 20, steps 0..19 raise the intensity, steps 20..39 lower it, and
			// later steps end the pulse.
			if(Time.frameCount % pulseInterval == 0){
				count = 0;
				pulse = true;
					}
			if(pulse ==true){
				    if( count < pulseSmoothness)
				    {
					if(vig.intensity < 12){
					// Larger intensities change faster: with a 0.02 s step and pulseSpeed 50, each
					// step adds 0.2, 0.44 or 0.8 depending on whether the intensity is below 12,
					// below 40, or above.
					vig.intensity += 0.2f * Time.deltaTime * pulseSpeed;
					}
					else if(vig.intensity < 40){
						vig.intensity += 0.44f * Time.deltaTime * pulseSpeed;

					}
					else{
						vig.intensity += 0.8f * Time.deltaTime * pulseSpeed;
					}
					               
				    }
				else if(count < 2*pulseSmoothness)
				{
					if(vig.intensity < 12){
					vig.intensity -= 0.2f * Time.deltaTime * pulseSpeed;
					}
					else if(vig.intensity < 40){
						vig.intensity -= 0.44f * Time.deltaTime * pulseSpeed;
						
					}
					else{
						vig.intensity -= 0.8f * Time.deltaTime * pulseSpeed;
					}
				}
				else
				{
					pulse = false;
				}
			                  	
			}
			if(Input.GetButton("Minigames")) 
			{
				// Held torque ramps up, e.g. 3 + 1 × 2 s = 5 after two seconds of holding.
				pushPower += Time.deltaTime * pushPowerIncrease;
				
				// At this point force is still the unit direction from the previous step's lean
				// test; only its z (local roll) part is kept, and it is negated to push against
				// the lean.
				force = force * Time.deltaTime * power;
				force.x = 0.0f;
				force.y = 0.0f;
				balanceComponent.rigidbody.AddRelativeTorque(-force * pushPower);
			}
			
			if(Time.time % 10.0f == 0.0f && shakeInterval >= 2.0f)
			{
				shakeInterval--;
			}
				
			// The held state is read, as a release can fall on a frame with no physics step.
			if(!Input.GetButton("Minigames")) 
			{
				// Restores the starting push strength so each new hold ramps from the same base.
				pushPower = originalPushPower;
			}    

			
			// localEulerAngles.z lies in 0..360, so values above 180 are negative roll; e.g. 350
			// means -10° and selects Vector3.back.
			if(balanceComponent.localEulerAngles.z > 180)
			{
				 force = Vector3.back;
			}
			else
			{
				force = Vector3.forward;
			} 
			
			// A constant drift torque in the lean direction, which the player must counter.
			balanceComponent.rigidbody.AddRelativeTorque (force);
		
			// The tilt in degrees becomes the vignette intensity, e.g. a 30° tilt gives 30,
			// replacing whatever the pulse set this step.
			vig.intensity = Vector3.Angle(balanceComponent.up,player.up);
	
			if(Mathf.Abs(Vector3.Angle(balanceComponent.up, player.up)) >= looseAngle)
			{
				// The background is stopped only once per loss, and the fail volume is set before
				// any fail clip plays.
				if(mainSound.isPlaying == true){
				mainSound.Stop();
				failSound.volume = failSoundVolume;
				}
				didLoose = true;
				if(increaseWait == false)
				{
					IncreaseWeight();
					if(failSound.isPlaying == false){
						// The integer Random.Range excludes its upper bound, so any clip index can
						// be picked; the array must hold at least one clip.
						failSound.clip = failSounds[Random.Range(0, failSounds.Length)];
					failSound.Play();
					}
					Invoke("resetIncreaseWait",increaseAlertWeightSpeed);
					
					
				}
				
			}
			else
			{
				// The background restarts only after the fail clip has finished, and it fades in
				// from silence.
				if(failSound.isPlaying == false && mainSound.isPlaying == false)
				{   
					mainSound.volume = 0;
					mainSound.Play();
					startTime = Time.time;
					endTime = startTime + fadeInDuration;
				}
				if(mainSound.isPlaying == true && Time.time < endTime){
					// Linear fade, e.g. goodSoundVolume 0.1 and fadeInDuration 1.5 give 0.05 at
					// 0.75 s in.
					float newMainSoundVolume = goodSoundVolume * ((Time.time - startTime) / fadeInDuration);
					mainSound.volume = newMainSoundVolume;

				}

				didLoose = false;
				// At the defaults the weight falls by 5 every 3 s, so dropping from 60 to the
				// floor of 25 takes 7 steps, or 21 s.
				if(decreaseWait == false)
				{
					DecreaseWeight();
					Invoke("resetDecreaseWait",decreaseAlertWeightSpeed);
				}
				   
			}
			
		}
		
	}
	
	public override int GetCurrentWeight()
	{   
		// Lies in 25..60 once any change has run, since both weight methods clamp it.
		return alertWeight;
	}
	
	// resets the increase delay, after invoke
	void resetIncreaseWait()
	{
		increaseWait = false;
	}

	// resets the decrease delay, after invoke
	void resetDecreaseWait()
	{
		decreaseWait = false;
	}

	// Increases the alert weight by a set amount
   	void IncreaseWeight()
	{
		alertWeight += IncreaseAlertWeight;
		// E.g. 55 + 10 = 65 clamps to 60, and 30 - 5 = 25 stays at the floor.
		alertWeight = Mathf.Clamp(alertWeight,25,60);
		increaseWait = true;
	}
	
	// Decreases the alert weight by a set amount
	void DecreaseWeight()
	{
		alertWeight -= decreaseAlertWeight;
		alertWeight = Mathf.Clamp(alertWeight,25,60);
		decreaseWait = true;
	}
	
	// Sets up the mini game
	public override void StartGame()
	{
		// The camera axes are saved for StopGame, and the balance is turned to face the view so
		// its roll happens about the look direction.
		startAxes = camController.axes;
		camController.axes = CameraController.RotationAxes.CamOnly;
		balanceComponent.forward = Camera.main.transform.forward;
		characterMotor.enabled = false;
		balanceComponent.gameObject.active = true;
		foreach(Transform child in balanceComponent)
		{
			child.gameObject.active = true;
		}
		
		
		// The camera's parent and local position are stored before the camera moves under the
		// balance's animated child, which is first reset to its Awake position.
		tempParent = Camera.main.transform.parent;
		tempPosition = Camera.main.transform.localPosition;
		animationComponent.localPosition = originalAnimationPosition;
		Camera.main.transform.parent = animationComponent;
		camController.ResetRotation(Vector3.zero);
		
		// Turns on the FixedUpdate logic; until this is set, FixedUpdate does nothing.
		isEnabled = true;
		mainSound.volume = goodSoundVolume;
		mainSound.Play();
		
	}

	// removes the mini game
	public override void StopGame()
	{
	    Camera.main.transform.parent = player;
		camController.axes = startAxes;
		balanceComponent.gameObject.active = false;
		foreach(Transform child in balanceComponent)
		{
			child.gameObject.active = false;
		}
		didLoose = false;
		isEnabled = false;
		// The camera's final parent is the one saved in StartGame, with its old local position.
		Camera.main.transform.parent = tempParent;
		Camera.main.transform.localPosition = tempPosition;
		camController.ResetRotation(startRotation);
		// The balance is leveled and re-placed, so the next StartGame begins upright.
		balanceComponent.localRotation = Quaternion.identity;
		balanceComponent.localPosition = originalBalancePosition;
		vig.intensity = defaultVigInt;
		mainSound.Stop();
		failSound.Stop();
	}
	// checks if the player lost the game
	public override bool DidLoose()
	{
		// True only while the last physics step measured a tilt at or past looseAngle; StopGame
		// clears it.
		return didLoose;
	}
	
	void Shake()
	{
		Debug.Log("shake");
		// Adds an impulse torque to the rigidbody of the object this script is on, then schedules
		// itself again after shakeInterval seconds.
		this.rigidbody.AddRelativeTorque(force, ForceMode.Impulse);
		Invoke("Shake",	shakeInterval);	
	}
}
