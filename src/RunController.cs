using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tracks running stamina and plays breathing clips: cool-down clips while recovering, an
/// exhaustion clip when stamina hits zero.
/// </summary>
public class RunController : MonoBehaviour {

    public float runTime = 10f;        // time the player can run until exhausted
    public float reconstitutionTime = 12f; // time that takes the player to fully reconstitute on stamina
    public float exhaustionPenalty = 3f; // time for which the player can't run after being exhausted
    public float stamina = 1f;  // ranged from 0..1

    public bool playingExhaustionSound = false;
    public List<AudioClip> exhaustionSounds = new List<AudioClip>();
    public float exhaustionVolume = 0.2f;
    public float delayAfterExhaustionSound = .2f;

    public bool playingCoolDownSounds = false;
    public List<AudioClip> coolDownSounds = new List<AudioClip>();
    public float coolDownVolume = 0.2f;
    public float delayAfterCoolDownSound = .2f;
    public float coolDownStaminaLimit = 0.7f; // the player will play the cool down sound once in a while, until this stamina level
    public bool mayPlayCoolDownSounds = true;

    private AudioSource breathingAudioSource;

    private int lastPlayedCoolDownIndex = -1;

    private HideController hideController;
    /// <summary>
    /// True while either breathing coroutine owns the breathing audio source.
    /// </summary>
    public bool busy { get { return playingCoolDownSounds || playingExhaustionSound; } }

	// Use this for initialization
    void OnEnable()
    {
        hideController = GetComponent<HideController>();
        // Breathing clips play on the "Breathing" child's AudioSource; without it the sound
        // coroutines would fail on first play.
        Transform breathingObj = transform.Find("Breathing");
        if (breathingObj)
        {
            breathingAudioSource = breathingObj.audio;
        }
        if (!breathingAudioSource)
        {
            Debug.Log("Cannot find breathing audio source");
        }

        StartCoroutine(RunLoop());
	}

    /// <summary>
    /// Runs once per frame while enabled; reaching zero stamina hands control to ExhaustPlayer and
    /// resumes only after it finishes.
    /// </summary>
    IEnumerator RunLoop()
    {
        while (enabled)
        {
            switch (PlayerState.Instance.currentMovement)
            {
                case PlayerState.MovementState.run:
                    // we are running.. so decrease stamina and play out-of-breath sounds if we are low on stamina
                    stamina -= Time.deltaTime / runTime;
                    // Running again cuts off an ongoing cool-down sequence at its next loop check.
                    if (playingCoolDownSounds)
                        mayPlayCoolDownSounds = false;
                    break;
                default:
                    stamina += Time.deltaTime / reconstitutionTime;
                    if (!playingExhaustionSound)
                        mayPlayCoolDownSounds = true;
                    // Cool-down breathing starts only when recovering below coolDownStaminaLimit,
                    // and only one sequence runs at a time.
                    if (!playingCoolDownSounds && stamina < coolDownStaminaLimit)
                    {
                        playingCoolDownSounds = true;
                        StartCoroutine(PlayCoolDownSounds());
                    }
                    break;
            }

            // Keeps stamina in 0..1 so zero is reached exactly and the bar never overfills.
            stamina = Mathf.Clamp01(stamina);

            if (stamina > 0f)
                yield return new WaitForEndOfFrame();
            else
                yield return StartCoroutine(ExhaustPlayer());
        }
    }

    IEnumerator PlayCoolDownSounds()
    {
        // Ends as soon as running resumes, exhaustion begins, or stamina climbs back to the limit.
        while (enabled && mayPlayCoolDownSounds && playingCoolDownSounds && stamina < coolDownStaminaLimit)
        {
            // Stays silent during the minigame or once caught, without ending the sequence.
            if (hideController.playingMinigame || PlayerState.Instance.currentState == PlayerState.State.caught)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                // Skips the clip played last, and keeps only clips no longer than runTime minus
                // stamina times reconstitutionTime; e.g. stamina 0.5 with defaults gives 10 - 6 =
                // 4 seconds.
                List<AudioClip> coolDownList = new List<AudioClip>(coolDownSounds.Where(x => (coolDownSounds.IndexOf(x) != lastPlayedCoolDownIndex) && (x.length <= runTime - (stamina * reconstitutionTime))));
                if (coolDownList.Count > 0)
                {
                    // first select a cool down sound, to see how long it is
                    int index = Random.Range(0, coolDownList.Count);
                    AudioClip coolDownSound = coolDownList[index];
                    // play it
                    breathingAudioSource.clip = coolDownSound;
                    breathingAudioSource.Play();
                    breathingAudioSource.loop = false;
                    breathingAudioSource.volume = coolDownVolume;
                    // Stores the index in the full list, so the next pick can skip this clip.
                    lastPlayedCoolDownIndex = coolDownSounds.IndexOf(coolDownSound);
                    yield return new WaitForSeconds(coolDownSound.length);
                    // wait a little bit
                    yield return new WaitForSeconds(delayAfterCoolDownSound);
                }
                else // no proper cool down sounds available
                    break;
            }
        }
        // Clears the flag so RunLoop may start a new sequence later.
        playingCoolDownSounds = false;
    }
    
    /// <summary>
    /// Blocks running for exhaustionPenalty seconds and holds off cool-down sounds until the
    /// exhaustion clip and delay are over.
    /// </summary>
    IEnumerator ExhaustPlayer()
    {
        playingExhaustionSound = true;
        // Stops any running cool-down sequence so it does not overwrite the exhaustion clip.
        mayPlayCoolDownSounds = false;

        // disable running momentarily
        GetComponent<CharacterMotor>().movement.canrun = false;

        AudioClip exhaustSound = null;
        if (exhaustionSounds != null && exhaustionSounds.Count > 0)
        {
            // first select an exhaustion sound, to see how long it is

            int index = Random.Range(0, exhaustionSounds.Count);
            exhaustSound = exhaustionSounds[index];

            // play it
            breathingAudioSource.clip = exhaustSound;
            breathingAudioSource.Play();
            breathingAudioSource.loop = false;
            breathingAudioSource.volume = exhaustionVolume;

            if (coolDownSounds.Contains(exhaustSound)) // Some of the exhaustion sounds can be cool down sounds... in which case the cool down sounds must be updated accordingly.
                lastPlayedCoolDownIndex = coolDownSounds.IndexOf(exhaustSound);
        }

        // wait that time
        yield return new WaitForSeconds(exhaustionPenalty);

        // allow running again
        GetComponent<CharacterMotor>().movement.canrun = true;

        // if the exhaust sound is longer than the penalty, wait for the rest of it
        if (exhaustSound && exhaustSound.length > exhaustionPenalty)
            yield return new WaitForSeconds(exhaustSound.length - exhaustionPenalty);

        // just for smoother transitions, may be removed, if need be
        yield return new WaitForSeconds(delayAfterExhaustionSound);

        playingExhaustionSound = false;
        mayPlayCoolDownSounds = true;
    }
}
