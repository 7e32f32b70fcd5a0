using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns each eye toward lookAtTarget every frame. The target is measured in the eye's own
/// reference transform, and the turn is applied on top of the eye's starting local rotation.
/// </summary>
public class WardenEyeController : MonoBehaviour
{
	public List<Texture> EyeTextures;
	public GameObject LeftEye;
	public GameObject RightEye;
	public Transform LeftRef;
	public Transform RightRef;
	public Transform lookAtTarget;
	public float MaxHorisontalRotation = 3f;
	public float MaxVerticalRotation = 3f;
	public float leftRotAroundX;
	public float leftRotAroundY;
	private Quaternion leftStartQuaternion;
	private Quaternion rightStartQuaternion;

	// Use this for initialization
	void Start ()
	{
		// The integer Random.Range excludes the upper bound, so rand is always a valid index. Both
		// eyes get the same texture.
		int rand = UnityEngine.Random.Range (0, EyeTextures.Count);
		Debug.Log (" Eyes random from 0 - " + (EyeTextures.Count-1) + " and random number is: " + rand);
		LeftEye.GetComponentInChildren<MeshRenderer> ().material.mainTexture = EyeTextures [rand];
		RightEye.GetComponentInChildren<MeshRenderer> ().material.mainTexture = EyeTextures [rand];

		// Captured before any Update runs. Each frame rebuilds the rotation from these values, so
		// turns never pile up.
		leftStartQuaternion = LeftEye.transform.localRotation;
		rightStartQuaternion = RightEye.transform.localRotation;
	}

	// Update is called once per frame
	void Update ()
	{
		calculateEyeLook (LeftEye, leftStartQuaternion, LeftRef);
		calculateEyeLook (RightEye, rightStartQuaternion, RightRef);
	}

	void LateUpdate ()
	{
	}

	float ClampAngle (float angle, float min, float max)
	{
		// Only one 360 wrap is applied, so 370 becomes 10 before the clamp.
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}

	/// <summary>
	/// Vector3.Angle is unsigned (0..180). The cross product's sign then tells left from right, or
	/// up from down.
	/// </summary>
	void calculateEyeLook (GameObject eye, Quaternion startRot, Transform eyeRef)
	{
		// calculate a vector pointing from our eye to the interest point 
		Vector3 dirToAttention = eyeRef.InverseTransformPoint (lookAtTarget.transform.position);

		// horizontal part of the direction: left/right only, no up or down
		Vector3 yLocalDirToAim = new Vector3 (dirToAttention.x, 0, dirToAttention.z);
		// vertical part of the direction: up/down only
		Vector3 xLocalDirToAim = new Vector3 (0, dirToAttention.y, dirToAttention.z);

		// calculate a the horizontal vector between the forward direction and our direction vector 
		float yangle = Vector3.Angle (yLocalDirToAim, Vector3.forward);
		// add some logic to see the direction of the rotation (left or right) 
		if (Vector3.Cross (yLocalDirToAim, Vector3.forward).y > 0)
			yangle *= -1;
				
		// keep the angles between min and max 
		yangle = ClampAngle (yangle, -20f, 20f);
				
		// calculate our new rotation for both the X and Y axis 
		Quaternion rotYlocalEye = Quaternion.AngleAxis (yangle, Vector3.up);

		// --same for the other axis 
		float xangle = Vector3.Angle (xLocalDirToAim, Vector3.forward);
		if (Vector3.Cross (xLocalDirToAim, Vector3.forward).x > 0)
			xangle *= -1;
		// Vertical range is ±10°, half the ±20° horizontal range.
		xangle = ClampAngle (xangle, -10f, 10f);
		Quaternion rotXlocalEye = Quaternion.AngleAxis (xangle, Vector3.right);

		// combine both rotations and apply them onto the eye 
		eye.transform.localRotation = startRot * rotYlocalEye * rotXlocalEye;
	}
}
