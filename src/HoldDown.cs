/*
 * Each frame, either holds the player in place with a narrow camera view or restores the camera
 * and movement settings saved at start. Which one happens depends on the public holdDown flag.
 * Both branches write every frame, so any other change to these camera values or to the
 * CharacterMotor is overwritten on the next Update.
 */
using UnityEngine;

public class HoldDown : MonoBehaviour {

	//Restricts rotation on the camera when we use this
	public bool holdDown;
	public float CanTurnDegree;
	
	/// <summary>
	/// The camera mode and limits are saved once in Start, so the else branch always returns to
	/// these values and not to whatever was active just before holdDown was set.
	/// </summary>
	private CameraController.RotationAxes axesState;
	
	private float oldMinimumX,oldMaximumX,oldMinimumY,oldMaximumY;

	void Start()
	{
		axesState = Camera.main.GetComponent<CameraController>().axes;
		oldMinimumX = Camera.main.GetComponent<CameraController>().minimumX;
		oldMaximumX = Camera.main.GetComponent<CameraController>().maximumX;
		oldMinimumY = Camera.main.GetComponent<CameraController>().minimumY;
		oldMaximumY = Camera.main.GetComponent<CameraController>().maximumY;

	
	}
	
	void Update () {
	if(holdDown)
		{
			
			GetComponent<CharacterMotor>().enabled = false;
			Camera.main.GetComponent<CameraController>().axes = CameraController.RotationAxes.CamOnly;
			// For example, a CanTurnDegree of 30 limits both axes to the range -30 to 30.
			Camera.main.GetComponent<CameraController>().minimumX = -CanTurnDegree;
			Camera.main.GetComponent<CameraController>().maximumX = CanTurnDegree;
			Camera.main.GetComponent<CameraController>().minimumY = -CanTurnDegree;
			Camera.main.GetComponent<CameraController>().maximumY = CanTurnDegree;
		}
		else{ 
			GetComponent<CharacterMotor>().enabled = true;
			Camera.main.GetComponent<CameraController>().axes = axesState;
			Camera.main.GetComponent<CameraController>().minimumX = oldMinimumX;
			Camera.main.GetComponent<CameraController>().maximumX = oldMaximumX;
			Camera.main.GetComponent<CameraController>().minimumY = oldMinimumY;
			Camera.main.GetComponent<CameraController>().maximumY = oldMaximumY;
	}
		
	}
}
