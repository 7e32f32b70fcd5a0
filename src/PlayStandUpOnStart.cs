using UnityEngine;
using System.Collections;

public class PlayStandUpOnStart : MonoBehaviour 
{
	GameObject player;
	Transform girl;

	void Start () 
	{
		
		// fade from black
		StartCoroutine (GameState.Instance.FadeIn (0.1f));
		
		player = GameObject.FindGameObjectWithTag("Player");
		girl = player.transform.FindChild("Girl");
		
		// Movement and free camera rotation are switched off so the stand-up animation is not
		// disturbed by player input.
		player.GetComponent<CharacterMotor>().enabled = false;
		Camera.main.GetComponent<CameraController>().axes = CameraController.RotationAxes.CamOnly;
		
		// Layer 10 lets StandUp play above lower animation layers. At speed 0.5 it runs twice its
		// clip length.
		girl.animation["StandUp"].layer = 10;
		girl.animation["StandUp"].speed = 0.5f;
		girl.animation.CrossFade("StandUp");
		
		Camera.main.GetComponent<CameraController>().enabled = false;
		
		StartCoroutine(regainControl());
		
		// The length is doubled because the clip plays at half speed.
		StartCoroutine(GameState.Instance.ResetCameraAfterAnimation(girl.animation["StandUp"].length*2));
	}
	
	/// <summary>
	/// Gives back camera and movement control when the clip ends, after twice its length at half
	/// speed.
	/// </summary>
	IEnumerator regainControl()
	{
		yield return new WaitForSeconds(girl.animation["StandUp"].length*2);
		
		Camera.main.GetComponent<CameraController>().enabled = true;
		player.GetComponent<CharacterMotor>().enabled = true;
		Camera.main.GetComponent<CameraController>().axes = CameraController.RotationAxes.MouseY;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
