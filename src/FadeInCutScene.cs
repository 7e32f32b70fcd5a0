/*
 * Runs a cutscene. On Start it locks the cursor, records the listener volume and fades a
 * GUITexture overlay out of view. Update sorts Animation components through the initial, playing
 * and done lists. When "Menu" is pressed, or nothing is waiting or playing, FadeToLevel waits for
 * the streamed level, then blurs the view, lowers the volume, darkens the overlay and loads
 * levelToLoad. The fading flag lets only one transition proceed, and the volume is restored after
 * the load and on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeInCutScene : MonoBehaviour {
	
	public string levelToLoad = "level1_zone1";
	public float fadeOutSpeed;
	/// <summary>
	/// Animations start in initial, move to playing once they report isPlaying, and move to done
	/// once they stop.
	/// </summary>
	public List<Animation>    initial = new List<Animation>();
	public List<Animation>    playing = new List<Animation>();
	public List<Animation>    done    = new List<Animation>();
	public float secondsForAnimation;
	public float seconds;
	private float initialVolume = 1f;
	private GUITexture fadeOutTexture;
	private bool fading;

	// Use this for initialization
	void Start () 
	{
		Screen.lockCursor = true;
		initialVolume = AudioListener.volume;
		fadeOutTexture = gameObject.GetComponent<GUITexture>();
		StartCoroutine(FadeIn());
	}
	
	// Update is called once per frame
	void Update () 
	{
		CheckAnimationPlayingStates();
		
		if(Input.GetButtonDown("Menu"))
		{
			StartCoroutine(FadeToLevel());
		}
		else if(initial.Count == 0 && playing.Count == 0)
		{
			// This condition stays true, so a new FadeToLevel starts every frame; the fading flag
			// stops all but the first one that passes the loading wait.
			StartCoroutine(FadeToLevel());
		}
	}
	
	IEnumerator GoStraightToLevel1()
	{
		if(!Application.CanStreamedLevelBeLoaded(levelToLoad))
		{
			var loadingGUITextTransform = transform.Find("LoadingGUIText");
			GUIText loadingGUIText = null;
			if(loadingGUITextTransform)
			{
				loadingGUIText = loadingGUITextTransform.GetComponent<GUIText>();
			}
			if(loadingGUIText)
			{
				loadingGUIText.enabled = true;
			}
			while(!Application.CanStreamedLevelBeLoaded(levelToLoad))
			{
				if(loadingGUIText)
				{
					// Progress 0..1 is shown as a floored percentage, e.g. 0.376 shows "Loading:
					// 37%".
					loadingGUIText.text = string.Format("Loading: {0:0}%", Mathf.FloorToInt(Application.GetStreamProgressForLevel(levelToLoad) * 100));
				}
				yield return new WaitForEndOfFrame();
			}
			if(loadingGUIText)
			{
				loadingGUIText.enabled = false;
			}
		}
		// Setting fading makes any FadeToLevel that is running stop at its check.
		fading = true;
		yield return Application.LoadLevelAsync(levelToLoad);
		yield return new WaitForEndOfFrame();
		AudioListener.volume = initialVolume;
		yield break;
	}
	
	void CheckAnimationPlayingStates()
	{
		for(var i = 0; i < initial.Count; i++)
		{
			var anim = initial[i];
			if(anim.isPlaying)
			{
				// Remove shifts later items down one index, and i-- re-reads the same index so the
				// next animation is not skipped.
				initial.Remove(anim);
				playing.Add(anim);
				i--;
			}
		}
		for(var i = 0; i < playing.Count; i++)
		{
			var anim = playing[i];
			if(!anim.isPlaying)
			{
				playing.Remove(anim);
				done.Add(anim);
				i--;
			}
		}
	}
	
	IEnumerator FadeToLevel()
	{
		if(!Application.CanStreamedLevelBeLoaded(levelToLoad))
		{
			var loadingGUITextTransform = transform.Find("LoadingGUIText");
			GUIText loadingGUIText = null;
			if(loadingGUITextTransform)
			{
				loadingGUIText = loadingGUITextTransform.GetComponent<GUIText>();
			}
			if(loadingGUIText)
			{
				loadingGUIText.enabled = true;
			}
			while(!Application.CanStreamedLevelBeLoaded(levelToLoad))
			{
				if(loadingGUIText)
				{
					loadingGUIText.text = string.Format("Loading: {0:0}%", Mathf.FloorToInt(Application.GetStreamProgressForLevel(levelToLoad) * 100));
				}
				yield return new WaitForEndOfFrame();
			}
			if(loadingGUIText)
			{
				loadingGUIText.enabled = false;
			}
		}
		
		// Checked after the loading wait, so coroutines that started later leave here.
		if(fading)
		{
			yield break;
		}
		
		fading = true;
		// Runs alongside the rest of the sequence; the volume fade starts 0.2 s later, and the
		// load waits for the overlay and then `seconds` more.
		StartCoroutine(FadeToBlack());
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(FadeDownVolume(seconds));
		yield return StartCoroutine(FadeOutToBlack());
		yield return new WaitForSeconds(seconds);
		yield return Application.LoadLevelAsync(levelToLoad);
		yield return new WaitForEndOfFrame();
		AudioListener.volume = initialVolume;
	}
	
	IEnumerator FadeDownVolume(float seconds)
	{
		var t = seconds;
		while(t >= 0)
		{
			t -= Time.deltaTime;
			// Volume falls linearly with t/seconds, e.g. seconds 2 gives 0.75 × initial after 0.5
			// s; Lerp clamps, so the last step sets zero.
			AudioListener.volume = Mathf.Lerp(0f, initialVolume, t / seconds);
			yield return new WaitForEndOfFrame();
		}
	}
	
	IEnumerator FadeToBlack()
	{
		var t = 6.4f;
		GameObject mainCamera = GameObject.FindWithTag("MainCamera");
		if(!mainCamera)
		{
			Debug.Log("main camera not found");
		}
		else
		{
			mainCamera.GetComponent<BlurVignetting>().enabled = true;
		}
		while(t > 0)
		{
			t -= Time.deltaTime;
			yield return new WaitForEndOfFrame();	
		}
		
	}
	
	public IEnumerator FadeOutToBlack()
	{
		// Stops at alpha 150/255 ≈ 0.59, rising 1.5 × fadeOutSpeed per second, e.g. about one
		// second from zero when fadeOutSpeed is 0.4.
		while (fadeOutTexture.color.a < 150.0f/255.0f)
		{
			fadeOutTexture.color = new Color(fadeOutTexture.color.r, fadeOutTexture.color.g, fadeOutTexture.color.b, fadeOutTexture.color.a + (Time.deltaTime * fadeOutSpeed) * 1.5f);
			yield return null;
		}
	}
	
	// The level load destroys this object and stops its coroutines before they get past the load,
	// so the volume that the fade dropped is put back here.
	void OnDestroy()
	{
		AudioListener.volume = initialVolume;
	}
	
	public IEnumerator FadeIn()
	{
		// Alpha drops fadeOutSpeed per second until it is no longer positive; a fadeOutSpeed of
		// zero keeps the loop running.
		while (fadeOutTexture.color.a > 0f)
		{
			fadeOutTexture.color = new Color(fadeOutTexture.color.r, fadeOutTexture.color.g, fadeOutTexture.color.b, fadeOutTexture.color.a - (Time.deltaTime * fadeOutSpeed));
			yield return null;
		}
	}
}
