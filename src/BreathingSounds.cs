/*
 * Plays randomly chosen breathing clips on this object's AudioSource, with a clip set, repeat
 * interval and volume for each of the player's movement states. OnEnable finds the player, its
 * HideController and RunController, and the PanicMode on the object named "Effect tester". Start
 * runs after OnEnable, then moves this object onto the player and parents it there. Update watches
 * PlayerState's movement and, when it changes, fades the current sound out before the new set
 * starts. ChangeSound re-arms itself with Invoke, so each call keeps one set looping until it is
 * cancelled.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreathingSounds : MonoBehaviour {
    public AudioClip[] walkBreathingClips;
    public AudioClip[] sneakBreathingClips;
    public AudioClip[] runBreathingClips;
    public AudioClip[] idleBreathingClips;

    public float walkBreathingInterval = 3.0f;
    public float sneakBreathingInterval = 5.0f;
    public float runBreathingInterval = 1.0f;
    public float idleBreathingInterval = 6.0f;

    GameObject player;
    HideController hideController;
    RunController runController;
    /// <summary>
    /// Copied from runController.busy each frame. While it is true, ChangeSound neither plays nor
    /// reschedules and FadeOut is skipped.
    /// </summary>
    bool maxedOut = false;
    bool panic = false;

    public float WalkBreathingVolume = 1.0f;
    public float SneakBreathingVolume = 1.0f;
    public float RunBreathingVolume = 1.0f;
    public float IdleBreathingVolume = 1.0f;

    public float fadeOutDuration = 1.0f;

    private float startTime;
    private float endTime;
    private bool fadeOut = false;


    /// <summary>
    /// Selects the clip set in ChangeSound; "none" stops playback and polls every 0.1 seconds.
    /// </summary>
    private string type = "idle";
    private PlayerState.MovementState currentState = PlayerState.MovementState.idle;
    /// <summary>
    /// The level the fade-out starts from, taken from the state being left.
    /// </summary>
    private float maxVolume = 1.0f;


    private PanicMode panicMode;

    void Start()
    {
        if (walkBreathingClips.Length < 1)
        {
            Debug.LogWarning("No breathing walk clips assigned!");
        }
        if (sneakBreathingClips.Length < 1)
        {
            Debug.LogWarning("No breathing sneak clips assigned!");
        }
        if (runBreathingClips.Length < 1)
        {
            Debug.LogWarning("No breathing run clips assigned!");
        }
        if (idleBreathingClips.Length < 1)
        {
            Debug.LogWarning("No breathing idle clips assigned!");
        }


        transform.position = player.transform.position;
        transform.parent = player.transform;

        ChangeSound();
    }

    // Update is called once per frame
    void Update()
    {
        maxedOut = runController.busy;
        panic = panicMode.soundPlayed;
        
        // Breathing follows movement only while none of these four mute conditions holds; the
        // check below is their inverse.
        if (!maxedOut && !panic && !hideController.playingMinigame && PlayerState.Instance.currentState != PlayerState.State.looking)
        {
			// At most one of these four blocks runs, because each needs a different movement
			// value. A movement that has no clips keeps the old type playing, but currentState is
			// still updated below.
			if (PlayerState.Instance.currentMovement == PlayerState.MovementState.run && PlayerState.Instance.currentMovement != currentState && runBreathingClips.Length > 0)
			{
				// The fade starts before the new type is set. Because fadeOut is now true, the
				// ChangeSound call below only schedules itself, and the new clip starts when
				// FadeOut finishes.
				InitializeFadeout(currentState);
				type = "run";
				CancelInvoke("ChangeSound");
				ChangeSound();
			}
			if (PlayerState.Instance.currentMovement == PlayerState.MovementState.walk && PlayerState.Instance.currentMovement != currentState && walkBreathingClips.Length > 0)
			{
				InitializeFadeout(currentState);
				type = "walk";
				CancelInvoke("ChangeSound");
				ChangeSound();
			}
			if (PlayerState.Instance.currentMovement == PlayerState.MovementState.sneak && PlayerState.Instance.currentMovement != currentState && sneakBreathingClips.Length > 0)
			{
				InitializeFadeout(currentState);
				type = "sneak";
				CancelInvoke("ChangeSound");
				ChangeSound();
			}
			if (PlayerState.Instance.currentMovement == PlayerState.MovementState.idle && PlayerState.Instance.currentMovement != currentState && idleBreathingClips.Length > 0)
			{
				InitializeFadeout(currentState);
				type = "idle";
				CancelInvoke("ChangeSound");
				ChangeSound();
			}
			currentState = PlayerState.Instance.currentMovement;
		}

        // This block runs every frame while muted, so ChangeSound is cancelled and called again
        // each frame, which keeps the source stopped.
        if (maxedOut || panic || hideController.playingMinigame || PlayerState.Instance.currentState == PlayerState.State.looking)
        {
            type = "none";
            // Forgets the movement state, so its sound is picked again once the mute ends.
            currentState = (PlayerState.MovementState)(-1);
            CancelInvoke("ChangeSound");
            ChangeSound();
        }

        if (!maxedOut)
        {
            FadeOut();
        }
    }

    void OnEnable()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        panicMode = GameObject.Find("Effect tester").GetComponent<PanicMode>();

        hideController = player.GetComponent<HideController>();
        runController = player.GetComponent<RunController>();
    }

    /// <summary>
    /// Only the four movement states set maxVolume; the -1 left by a mute matches no case, so the
    /// previous maxVolume is reused.
    /// </summary>
    void InitializeFadeout(PlayerState.MovementState state)
    {
        switch (state)
        {
            case PlayerState.MovementState.idle:
                maxVolume = IdleBreathingVolume;
                break;
            case PlayerState.MovementState.run:
                maxVolume = RunBreathingVolume;
                break;
            case PlayerState.MovementState.sneak:
                maxVolume = SneakBreathingVolume;
                break;
            case PlayerState.MovementState.walk:
                maxVolume = WalkBreathingVolume;
                break;
        }

        startTime = Time.time;
        endTime = startTime + fadeOutDuration;
        fadeOut = true;
    }

    void FadeOut()
    {
        if (fadeOut)
        {
            if (Time.time < endTime)
            {
                // With fadeOutDuration 1 and maxVolume 0.8, the fade has removed 0.2 after 0.25
                // seconds, so the volume is 0.6.
                float currentVolume = maxVolume * ((Time.time - startTime) / fadeOutDuration);
                audio.volume = maxVolume - currentVolume;
            }
            else
            {
                if (!maxedOut)
                {
                    // With fadeOut now false, this ChangeSound call plays a clip of the new type
                    // at once and restarts its timer.
                    fadeOut = false;
                    audio.Stop();
                    CancelInvoke("ChangeSound");
                    ChangeSound();
                }
            }
        }
    }

    void ChangeSound()
    {
        // Returning here also skips the Invoke, so the loop stays stopped until some later call.
        if(maxedOut)
            return;
        switch (type)
        {
            case "idle":
                if (!fadeOut)
                {
                    audio.clip = idleBreathingClips[Random.Range(0, idleBreathingClips.Length)];
                    audio.volume = IdleBreathingVolume;
                    audio.Play();
                }
                Invoke("ChangeSound", idleBreathingInterval);
                break;
            case "sneak":
                if (!fadeOut)
                {
                    audio.clip = sneakBreathingClips[Random.Range(0, sneakBreathingClips.Length)];
                    audio.volume = SneakBreathingVolume;
                    audio.Play();
                }
                Invoke("ChangeSound", sneakBreathingInterval);
                break;
            case "walk":
                if (!fadeOut)
                {
                    audio.clip = walkBreathingClips[Random.Range(0, walkBreathingClips.Length)];
                    audio.volume = WalkBreathingVolume;
                    audio.Play();
                }
                Invoke("ChangeSound", walkBreathingInterval);
                break;
            case "run":
                if (!fadeOut)
                {
                    audio.clip = runBreathingClips[Random.Range(0, runBreathingClips.Length)];
                    audio.volume = RunBreathingVolume;
                    audio.Play();
                }
                Invoke("ChangeSound", runBreathingInterval);
                break;
            case "none":
                audio.Stop();
                Invoke("ChangeSound", 0.1f);
                break;
        }
    }
}
