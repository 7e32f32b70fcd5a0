// Stand-in for the DepthOfField34 image effect of Unity's Standard Assets, written from its caller
// in src/ (FinalCutscene); it is not the original code. Nothing is rendered: it only holds its
// settings.
using UnityEngine;

[AddComponentMenu("Image Effects/Camera/Depth of Field (3.4)")]
public class DepthOfField34 : MonoBehaviour
{
	/// <summary>The depth range around the focal point that stays sharp.</summary>
	public float focalSize = 0.075f;
}
