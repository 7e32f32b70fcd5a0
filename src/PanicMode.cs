using UnityEngine;

/// <summary>
/// Drives the vignette and alarm audio from guards inside this object's sphere trigger and from
/// guards that see the player.
/// </summary>
public class PanicMode: MonoBehaviour
{
	private GameObject mainCamera;
	private Vignetting vig;

	private float triggerRadius;	//the radius of the trigger collider around the player
	private float maxDif;
	private bool pulsating;
	private int count;
	private bool smoothing;
	private bool smoothingUp;
	private bool soundFade;
	private AudioSource audioSource;
    private float timer;    
    private GameObject startSound, endSound;

    private float fadeSpeed = 0.01f;
    private bool noSound = true;

	public float maxVignette = 6.8f;
	public int pulseInterval = 20;
	public int pulseSmoothness = 10;	
	public float redValue = 0.04f;
    public float startSoundVolume = 0.3f;
    public float soundVolume = 0.25f;
    public float endSoundVolume = 0.3f;
    public int pulseSpeed = 50;

	private Hide hide;
	private float distance;

	private GameState gameState;
    private bool spottedByWarden;

    public AudioClip panicStartSound;
    public AudioClip panicSound;
    public AudioClip panicEndSound;

    public bool soundPlayed = false;

	private void Start()
	{
		gameState = GameState.Instance;

		hide = GameObject.FindGameObjectWithTag("Player").GetComponent<Hide>();                                   
		mainCamera = GameObject.FindWithTag("MainCamera");

		if(!mainCamera)
			Debug.Log("main camera not found");

		vig = mainCamera.GetComponent<Vignetting>();

		triggerRadius = GetComponent<SphereCollider>().radius;	
										
		// Vignette scale in OnTriggerStay divides by this, so the radius must exceed 4.8 or the
		// scale turns negative or infinite.
		maxDif = triggerRadius - 4.8f;		//magical number, derived from the vignette intensity and the threshold

		audioSource = GetComponent<AudioSource>();																	

        startSound = GameObject.Find("StartSound");
        endSound = GameObject.Find("EndSound");

        startSound.transform.position = transform.position;
        endSound.transform.position = transform.position;

        startSound.transform.parent = transform;
        endSound.transform.parent = transform;		

        startSound.audio.volume = 0f;
        endSound.audio.volume = 0f;
        audioSource.volume = 0f;

        pulsating = false;
		smoothing = false;
		smoothingUp = false;
		soundFade = false;
        soundPlayed = false;
				
        count = 0;
		// Overrides the inspector value; pulse length is counted in frames, not seconds.
		pulseSmoothness = 10; 		//dependent on the frameframe! 10 is perfect for 30 FPS, so maybe change with high-end pcs
	}

	private void Update()
	{
        //fade alarm sound for dying effect
        if (PlayerState.Instance.currentState == PlayerState.State.caught)
        {    
            // Once caught, the alarm swells slowly to soundVolume, then noSound flips and the
            // volume keeps falling.
            if (audioSource.volume < soundVolume && noSound)
            {
                noSound = true;
                audioSource.volume += 0.0002f;
            }
            if (audioSource.volume >= soundVolume)
                noSound = false;
            if (!noSound)
            {
                audioSource.volume -= 0.001f;
            }
        }

		// While seen, the start and end sounds fade out and the looping panic sound fades in to
		// soundVolume.
		if(gameState.enemiesSeeingPlayer > 0 && PlayerState.Instance.currentState != PlayerState.State.caught)
		{
			if(startSound.audio.volume > 0)
				startSound.audio.volume -= fadeSpeed;
			if(endSound.audio.volume > 0)
				endSound.audio.volume -= fadeSpeed;

            audioSource.clip = panicSound;
            if(!audioSource.isPlaying)
			    audioSource.Play();
			audioSource.loop = true;
           if(audioSource.volume < soundVolume)
			    audioSource.volume += fadeSpeed;
           if(audioSource.volume >= soundVolume)
               soundPlayed = true;
			spottedByWarden = true;
		}

		if(gameState.enemiesSeeingPlayer == 0 && spottedByWarden)
		{		
			spottedByWarden = false;
		}

		//play pulsating effect when the player is caught
        if(pulsating == true && vig.enabled == true)
        {
            count++;

            // Resets the counter every pulseInterval frames; the first pulseSmoothness frames
            // brighten the vignette, the rest dim it.
            if(Time.frameCount % pulseInterval == 0)
                count = 0;

            if(count < pulseSmoothness)							
                vig.intensity += 0.2f * Time.deltaTime * pulseSpeed;														
            else
                vig.intensity -= 0.2f * Time.deltaTime * pulseSpeed; 				
        }

		//smoothly change the vignette intensity upon exiting the sphere trigger
		if(smoothing == true && hide.hidden == false)
		{
			vig.intensity -= 0.1f;

			// Below 4.5 the vignette counts as off, matching the threshold used for patrolling
			// guards.
			if(vig.intensity < 4.5f)														//as soon as the player is outside our vignette, don't smooth anymore
				smoothing = false;
		}

		//upon exiting the sphere trigger, fade out audio
		if(soundFade == true)
		{
            if(!endSound.audio.isPlaying)
                endSound.audio.Play();
			if(audioSource.volume > 0)
				audioSource.volume -= fadeSpeed;
			if(startSound.audio.volume > 0)
				startSound.audio.volume -= fadeSpeed;
            // The end sound rises to endSoundVolume, then all alarm audio stops and its state
            // resets.
            if(endSound.audio.volume < endSoundVolume)
                endSound.audio.volume += 0.01f;            			

            else	//as soon as the end sound is completed and the other audio sources are silent
            {            
				audioSource.Stop();

				soundFade = false;
                soundPlayed = false;
                endSound.audio.volume = 0;
                endSound.audio.Stop();
			}
		}

		//smoothly change the vignette intensity upon entering the sphere trigger
		if(smoothingUp == true && hide.hidden == false)
		{
			vig.intensity += 0.1f;

			if(vig.intensity > maxVignette)
				smoothingUp = false;
		}
	}

    // Used in the tutorial only
    public void PlayAlarmSoundTutorial()
    {
        audioSource.clip = panicStartSound;
        pulsating = true;

        if(!audioSource.isPlaying)
        {
            audioSource.Play();
            audioSource.loop = true;

            // Runs within one call, so the volume jumps straight to the target with no audible
            // fade.
            while(audioSource.volume < startSoundVolume)
                audioSource.volume += 0.01f;
        }
    }

    // Used in the tutorial only
    public void StopAlarmSoundTutorial()
    {
        if(audioSource.isPlaying)
        {
            while(audioSource.volume > 0)
                audioSource.volume -= fadeSpeed;
			audioSource.Stop();
		}

        pulsating = false;
    }

	void OnTriggerEnter(Collider other)
	{
		if(this.enabled)
			soundFade = false;
	}

	void OnTriggerExit(Collider other)
	{
		//as soon as the player exits the radius around the game object, and he is not spotted by anyone, proceed with the vignette/audio smoothing
		if(this.enabled == true && other.tag == "Warden" && spottedByWarden == false)
		{		
			smoothing = true;
			pulsating = false;					
			soundFade = true;
		}
	}

	void OnTriggerStay(Collider other)
	{
		if(this.enabled == true && other.tag == "Warden")
		{		
			BehaviorRunner.AIState state = other.GetComponent<BehaviorRunner>().state;

			//get the distance between the player and the warden
			distance = Vector3.Distance(transform.position, other.transform.position);

			//*** CONTINUOUS CONDITIONS	******************
			if(state == BehaviorRunner.AIState.investigatingLastSeen || state == BehaviorRunner.AIState.investigatingSound)
			{	
				if(audioSource.volume > 0)
					audioSource.volume -= fadeSpeed;
				if(endSound.audio.volume > 0)
					endSound.audio.volume -= fadeSpeed;
				if(!startSound.audio.isPlaying)
				{
					startSound.audio.clip = panicStartSound;
					startSound.audio.Play();			
				}
				if(startSound.audio.volume < startSoundVolume)
					startSound.audio.volume += fadeSpeed;
				if(startSound.audio.volume >= startSoundVolume)
				{
					
					endSound.audio.volume = 0;
					soundPlayed = false;
				}

            if(panicSound && panicStartSound && panicEndSound)
            {          

            }
			else
                Debug.LogWarning("not all panic sounds assigned");		
			
			if(hide.hidden == false)
			{
				if(pulsating == false)
				{
					if(vig.intensity < maxVignette)
						smoothingUp = true;
					else
						vig.intensity = maxVignette;
				}

				pulsating = true;
			}
		}

			if(state == BehaviorRunner.AIState.patrolling && hide.hidden == false)
			{
				pulsating = false;

				// Intensity grows as the guard nears the trigger edge's inverse; applied only
				// above the 4.5 threshold and below the maximum.
				if(vig.intensity < maxVignette && (Mathf.Abs(triggerRadius - distance) * (maxVignette / maxDif)) > 4.5f)
					vig.intensity = (Mathf.Abs(triggerRadius - distance) * (maxVignette / maxDif));		//derived from maximum vignette intensity and threshold *** abs() cuts the negative values - 
			}							
			
			if(state == BehaviorRunner.AIState.hunting)
			{
				if(panicSound && panicStartSound && panicEndSound)
                {                   
                }
                else
                    Debug.LogWarning("no panic sound assigned");
          
                if(hide.hidden == false)
                {
                    if(pulsating == false)
                    {
                        if(vig.intensity < maxVignette)
                            smoothingUp = true;
                        else
                            vig.intensity = maxVignette;
                    }
                    
                    pulsating = true;					
                }
            }

			//if the player is hiding, smooth the vignette back down
			if((PlayerState.Instance.currentState == PlayerState.State.hiding))		
				smoothing = true;
		}
	}
}
