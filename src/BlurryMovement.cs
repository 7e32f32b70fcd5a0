/*
 * Drives the main camera's MotionBlur amount from player movement. A blur episode starts when the
 * Player's CharacterController moves faster than blurSpeed, or when this object's rotation y
 * component changes by more than 0.5 since the last frame. Starting an episode records a start
 * time and enables the effect if motionBlur is set. During an episode, blurAmount rises for the
 * first half of blurTime and falls after it. The episode ends once the amount is at or below zero
 * after blurTime has passed.
 */
using UnityEngine;

[RequireComponent(typeof (MotionBlur))]
public class BlurryMovement : MonoBehaviour
{
	private bool blurring = false;
	private float startTime = 0;
	/// <summary>
	/// Quaternion components lie in -1..1, so the first Update's turn check always differs from 999
	/// by more than 0.5 and starts a blur.
	/// </summary>
	private float prevRot = 999f;


	public int blurTime = 1;
	public int blurSpeed = 3;
	public int maxBlur = 3;
	public float alpha = 10f;
	public bool motionBlur = true;

	private float trimValue = 0.05f;
	private GameObject mainCamera;
	private float timer = 0f;
	
	private GameObject player;

	// Use this for initialization
	void Start ()
	{
		mainCamera = GameObject.FindWithTag ("MainCamera");

		if (!mainCamera)
						Debug.Log ("main camera not found");

		player = GameObject.FindWithTag ("Player");

		if (!player)
						Debug.Log ("player not found");
	}

	// Update is called once per frame
	void Update ()
	{
		if (mainCamera) {
			CharacterController controller;
			controller = player.GetComponent<CharacterController> ();
			// blurring blocks a restart while a blur runs. The turn check below has no such guard
			// and restarts the timer.
			if (controller.velocity.magnitude > blurSpeed && !blurring) {
					blurring = true;
					startTime = Time.fixedTime;
				if (motionBlur)
					mainCamera.GetComponent<MotionBlur> ().enabled = true;
			}

			// rotation.y is the quaternion component, not an angle in degrees.
			if( (Mathf.Abs(this.gameObject.transform.rotation.y-prevRot))>0.5){
				blurring = true;
				startTime = Time.fixedTime;
				if (motionBlur)
					mainCamera.GetComponent<MotionBlur> ().enabled = true;
			}

			prevRot = this.gameObject.transform.rotation.y;

			// A startTime of 0 means no episode is running.
			if(startTime != 0f) {
				// With blurTime 4, the ramp-up lasts 2 s: small steps for 1 s, then full steps.
				if(Time.fixedTime - startTime  < blurTime/2f) {
					if(Time.fixedTime - startTime  < blurTime/4f) {
						mainCamera.GetComponent<MotionBlur>().blurAmount += trimValue/10f;
					}
					else {
						mainCamera.GetComponent<MotionBlur>().blurAmount += trimValue;
					}
				}
				else {
					// At elapsed exactly blurTime/2 or exactly blurTime, no branch changes the
					// amount that frame.
					if(Time.fixedTime - startTime  > blurTime/2f && Time.fixedTime - startTime  < blurTime) {			
						if(Time.fixedTime - startTime  < blurTime*0) {
							mainCamera.GetComponent<MotionBlur>().blurAmount -= trimValue;
						}
						else {
							mainCamera.GetComponent<MotionBlur>().blurAmount -= trimValue/10f;
						}
					}
					else {
						if(Time.fixedTime - startTime  > blurTime) {
							// Past blurTime the amount drops by trimValue/10 each frame until it
							// reaches zero or below, which clears blurring and startTime.
							if(mainCamera.GetComponent<MotionBlur>().blurAmount <= 0f) {
								blurring = false;
								startTime = 0f;
							}
							else {
								mainCamera.GetComponent<MotionBlur>().blurAmount -= trimValue/10f;
							}
						}
					}
				}
			}
		}
	}
}
