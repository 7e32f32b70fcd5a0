// Stand-in for IKLimbCS, a third-party two-bone limb IK script (C# port of Unity's IKLimb),
// written from its caller in src/ (WardenAnimationEventHandler); it is not the original code.
// No bones are solved: it holds the targets and the blend, and EnableIK/DisableIK switch it.
using UnityEngine;

public class IKLimbCS : MonoBehaviour
{
	/// <summary>Where the hand should reach.</summary>
	public Transform target;

	/// <summary>Where the elbow should point.</summary>
	public Transform elbowTarget;

	/// <summary>Blend between the animated pose (0) and the IK pose (1); the caller moves it over time.</summary>
	public float transition = 1f;

	/// <summary>Turns the IK on (the component is enabled).</summary>
	public void EnableIK()
	{
		enabled = true;
	}

	/// <summary>Turns the IK off (the component is disabled).</summary>
	public void DisableIK()
	{
		enabled = false;
	}
}
