/*
 * Five seconds after Start, takes the camera from CameraController and turns it back to its
 * starting local rotation. It then hands control back with reset angles and maximumY capped at 10.
 */
using UnityEngine;

public class ForceLook : MonoBehaviour {
	
	public bool forceLook;
	CameraController cameraControl;
	public float lookSpeed = 100f;
	Quaternion startRotation;
	
	// Use this for initialization
	void Start () {
		cameraControl = Camera.main.GetComponent<CameraController>();
		startRotation = Camera.main.transform.localRotation;
		Invoke ("StartLook", 5f);
		
	}
	
	// Update is called once per frame
	void Update () {
		if(forceLook)
		{
			if(Quaternion.Angle(Camera.main.transform.localRotation, startRotation) > 0f)
			{
				// Slerp clamps its factor to 1, so with lookSpeed 100 any frame longer than 0.01 s
				// snaps the rotation in one step.
				Camera.main.transform.localRotation = 
					Quaternion.Slerp(Camera.main.transform.localRotation, startRotation, Time.deltaTime * lookSpeed);	
			}
			else
			{
				Debug.Log ("done");
				forceLook = false;
				cameraControl.SetAsStartRotation();
				cameraControl.enabled = true;
				cameraControl.ResetAngles();
				cameraControl.maximumY = 10f;
			}
		}
	}
	
	public void StartLook()
	{
		cameraControl.enabled = false;
		forceLook = true;	
	}
}
