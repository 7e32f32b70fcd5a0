/*
 * When enabled, this finds the camera tagged MainCamera, switches on its blur and vignetting
 * effects and starts a coroutine that ramps both up over time. Blur iterations step from 1 to 6,
 * one every 0.2 s. After that, vignette intensity and blur spread keep growing until the spread
 * reaches 2.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BlurEffect))]
[RequireComponent(typeof(Vignetting))]
public class BlurVignetting : MonoBehaviour
{


	private GameObject mainCamera;
	private Vignetting vig;
	private BlurEffect blur;

	// Use this for initialization
	void Start ()
	{
	}

	void OnEnable ()
	{
		mainCamera = GameObject.FindWithTag ("MainCamera");

		if (!mainCamera)
			Debug.Log ("main camera not found");

		vig = mainCamera.GetComponent<Vignetting> ();
		blur = mainCamera.GetComponent<BlurEffect> ();

		blur.enabled = true;
		vig.enabled = true;

		blur.iterations = 1;
		blur.blurSpread = 0.1f;

		StartCoroutine (bluring ()); 
	}

	// Update is called once per frame
	void Update ()
	{		
	}

	IEnumerator bluring ()
	{
		while (blur.iterations < 6) {
			blur.iterations++;
			yield return new WaitForSeconds(0.2f);
		}
	
		// Intensity starts growing from at least 4.5.
		if (vig.intensity < 4.5f)
			vig.intensity = 4.5f;

		// Each step adds a fraction of the current value, so growth compounds. The spread must
		// start above zero, as OnEnable sets it to 0.1, or this loop never reaches 2.
		while (blur.blurSpread < 2f) {
			vig.intensity += vig.intensity * Time.deltaTime*2f;
			blur.blurSpread +=  blur.blurSpread* Time.deltaTime;
			yield return new WaitForSeconds(0.01f);
		}
	}
}
