/*
 * Overexposes the player camera after BlindThePlayer raises intensity, then lets it recover. A
 * per-frame coroutine eases intensity back toward 1, raises an adaption value toward it, and
 * drives the camera bloom from the gap between the two. OnDisable resets the bloom to fixed
 * values.
 */
using UnityEngine;
using System.Collections;


public class BlindingLight : MonoBehaviour {

    public Camera playerCamera;
    public AnimationCurve thresholdCurve;

    public AudioClip[] sounds;

    private BloomAndLensFlares bloomEffect;
    private NearbyLights nearbyLights;

    public float recoverSpeed = 0.3f;
    public float adaptionSpeed = 0.8f;
    public float maximumIntensityAdaption = 6f;
    /// <summary>
    /// Rises toward intensity and is capped by maximumIntensityAdaption and by intensity itself.
    /// </summary>
    private float currentIntensityAdaption = 1f;
    public float intensity = 1f;
    public float probabilityOfTinitus = 1f; 

    void Start()
    {
        if (playerCamera == null)
        {
            playerCamera = Camera.main;
        }

        bloomEffect = playerCamera.GetComponent<BloomAndLensFlares>();

        if (!bloomEffect) 
        {
            Debug.LogError("Please add Bloom and Lens Flares effect to player camera and enable BlindingLight again");
            enabled = false;
        }

        nearbyLights = FindObjectOfType(typeof(NearbyLights)) as NearbyLights;
    }

    void OnEnable()
    {
        // OnEnable runs before Start, so the coroutine first waits until Start has found the bloom
        // effect and NearbyLights.
        StartCoroutine(DoBlindingEffect_v2());
    }

    void OnDisable()
    {
        if (bloomEffect)
        {
            bloomEffect.bloomIntensity = 1f;
            bloomEffect.bloomThreshhold = 0.6f;
        }
    }

    public void BlindThePlayer()
    {
        intensity = 3f;

        // A clip plays when a 0..1 roll falls below probabilityOfTinitus. The int overload of
        // Random.Range excludes its upper bound, so the index below always lies inside sounds.
        if (audio && sounds.Length > 0 && Random.Range(0f,1f)  < probabilityOfTinitus)
        {
            audio.PlayOneShot(sounds[Random.Range(0,sounds.Length)]);
        }
    }

    IEnumerator DoBlindingEffect_v2()
    {
        while (!nearbyLights || !bloomEffect)
        {
            yield return null;
        }

        while (enabled)
        {
            float lightIntensity = 1f;
            

            //Check Lights Intensity
            if (lightIntensity > intensity)
            {
                intensity = lightIntensity;
            }
            else
            {
                if (lightIntensity < intensity)
                {
                    // Decays at recoverSpeed per second and is floored at 1.
                    intensity -= Time.deltaTime * recoverSpeed;
                    intensity = Mathf.Max(1f, intensity);
                }
            }

            //Intensity Adaption
            if (currentIntensityAdaption < intensity)
            {
                currentIntensityAdaption += Time.deltaTime * adaptionSpeed;
            }

            if (currentIntensityAdaption > maximumIntensityAdaption)
            {
                currentIntensityAdaption = maximumIntensityAdaption;
            }

            if (currentIntensityAdaption > intensity)
            {
                currentIntensityAdaption = intensity;
            }
            // Worked example with the default speeds, starting from intensity 3 and adaption 1:
            // the gap is 2, so bloom intensity is 9 and the curve is read at 8. The gap closes by
            // 1.1 per second, so after about 1.8 s both values meet near 2.45.
            float relativeIntensity = Mathf.Abs(intensity - currentIntensityAdaption);
            //Apply Bloom Intensity
            bloomEffect.bloomIntensity = 1 + relativeIntensity * 4f;

            //Apply Bloom Threshold
            bloomEffect.bloomThreshhold = thresholdCurve.Evaluate(relativeIntensity*4f);

            yield return null;
        }
    }


}
