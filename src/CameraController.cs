/*
 * Mouse look for a camera. In MouseY mode, vertical mouse motion pitches this camera within limits
 * and horizontal motion yaws the object tagged Player. In CamOnly mode, both axes rotate this
 * camera. Rotations are applied on top of startRotation, which is captured in Start and can be
 * replaced through ResetRotation or SetAsStartRotation. Other code can add pitch through
 * addedYRotation, yaw through addedXRotation and roll through tiltValue.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	private float rotationY = 0F;
	private float rotationX = 0F;
	public float addedYRotation = 0F;
	public float addedXRotation=0F;
	public float tiltValue = 0F;
	private float actualY;
	private Quaternion startRotation;
	/// <summary>
	/// Holds last frame's addedXRotation, so only its change is applied to the player's yaw. For
	/// example, if addedXRotation goes 0, 10, 10, the player turns 10° once.
	/// </summary>
	private float accumulate;

	public enum RotationAxes
	{
		MouseY = 2,
		CamOnly = 3
	}

	public RotationAxes axes = RotationAxes.MouseY;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	
	public float minimumX = -150F;
	public float maximumX = 150F;
	
	public float minimumY = -150F;
	public float maximumY = 150F;

	// Player rotationY method
	public float GetYRotationInput {
		get {
			return actualY;
		}
	}

	void Start ()
	{
		startRotation = transform.localRotation;
	}



	void Update ()
	{
		float playerY = GameObject.FindGameObjectWithTag ("Player").transform.eulerAngles.y + Input.GetAxis ("Mouse X") * sensitivityX + addedXRotation - accumulate;
		accumulate = addedXRotation;

			if (axes == RotationAxes.MouseY) {
				
				rotationY += Input.GetAxis ("Mouse Y") * sensitivityY;
						// The raw pitch range is widened opposite the offset so the sum can still
						// reach the limits. With addedYRotation -20 and maximumY 150, rotationY
						// may reach 170 and actualY ends at 150.
						if (addedYRotation < 0)
								rotationY = ClampAngle (rotationY, minimumY, maximumY - addedYRotation);
						if (addedYRotation > 0)
								rotationY = ClampAngle (rotationY, minimumY - addedYRotation, maximumY);
						if (addedYRotation == 0)
								rotationY = ClampAngle (rotationY, minimumY, maximumY);
						actualY = rotationY;
						actualY += addedYRotation;
						actualY = ClampAngle (actualY, minimumY, maximumY);
						Quaternion xQuaternion = Quaternion.AngleAxis (-actualY, Vector3.right);
						Quaternion zQuaternion = Quaternion.AngleAxis (tiltValue, Vector3.forward);

						transform.localRotation = startRotation * xQuaternion * zQuaternion;

				// Yaw is written as world Euler angles with x and z forced to zero.
				GameObject.FindGameObjectWithTag ("Player").transform.eulerAngles = new Vector3 (0, playerY, 0);
			} else {
				// CamOnly leaves the player unrotated, though accumulate is still updated above.
				rotationX += Input.GetAxis ("Mouse X") * sensitivityX;
				rotationY += Input.GetAxis ("Mouse Y") * sensitivityY;
				rotationX = ClampAngle (rotationX, minimumX, maximumX);
				rotationY = ClampAngle (rotationY, minimumY, maximumY);
				Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
				Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
				transform.localRotation = startRotation * xQuaternion * yQuaternion;
			}
	}
	/// <summary>
	/// Wraps by a single 360° step only when beyond ±360, then clamps. For example, 400 becomes 40
	/// and -370 becomes -10.
	/// </summary>
	float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360) {
			angle += 360;
		}
		
		if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp (angle, min, max);
	}

	/// <summary>
	/// The accumulated rotationX and rotationY are still applied on top of the new base unless
	/// ResetAngles is also called.
	/// </summary>
	public void ResetRotation (Vector3 currentLocalRotation)
	{
		transform.localEulerAngles = currentLocalRotation;
		startRotation = transform.localRotation;
	}

	public void SetAsStartRotation()
	{
		startRotation = transform.localRotation;
	}

	public void ResetAngles ()
	{
		rotationX = 0F;
		rotationY = 0F;
	}

}
