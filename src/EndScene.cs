/*
 * Plays the end credits. It shows the English or Danish text depending on whether an object named
 * EnglishFlag exists, and scrolls it upward. Once the text passes height 15, it fades in a
 * full-screen texture while fading out the music, then loads the 3DMenu scene.
 */
using UnityEngine;

public class EndScene : MonoBehaviour {
	
	public float speed;
	private GameObject english;
	private GameObject danish;
	private GameObject englishFlag;
	public GUITexture dadiu;
	public AudioClip sound;
	

	private Color dadiuColor;

	private bool loadedLevel;
	
	// Use this for initialization
	void Start () {
		englishFlag = GameObject.Find("EnglishFlag");
		danish = GameObject.Find("Danish");
		english = GameObject.Find("English");
		
		if(englishFlag) {
			danish.active = false;
		} else {
			english.active = false;
		}
		
		if(sound) {
			audio.clip = sound;
			audio.Play();
		}
		dadiuColor = dadiu.color;
		dadiuColor.a = 0.0f;
		dadiu.color = dadiuColor;
		dadiu.transform.position = Vector3.zero;
		dadiu.transform.localScale = Vector3.zero;
		dadiu.pixelInset = new Rect(0,0,Screen.width, Screen.height);
	
	}
	
	// Update is called once per frame
	void Update () {
		if(english.active) {
			Vector3 englishPos = english.transform.position;
			english.transform.position = new Vector3(englishPos.x, englishPos.y + speed * Time.deltaTime, englishPos.z);
		} else {
			Vector3 danishPos = danish.transform.position;
			danish.transform.position = new Vector3(danishPos.x, danishPos.y + speed * Time.deltaTime, danishPos.z);
		}
		
		// Alpha rises by speed per second, so with speed 0.5 the fade takes 2 s, while volume
		// drops 0.01 per frame.
		if(dadiuColor.a < 1.0f) {
			if(danish.transform.position.y > 15f || english.transform.position.y > 15f) {
				dadiuColor.a +=  speed * Time.deltaTime;
				dadiu.color = dadiuColor;
				if(audio.volume > 0.0f) {
					audio.volume -= 0.01f;
				} else {
					audio.Stop();
				}
			}
		} else if(!loadedLevel) {
			Application.LoadLevel("3DMenu");
			// Keeps LoadLevel from being called again on frames before the scene changes.
			loadedLevel = true;
		}
	
	}
}
