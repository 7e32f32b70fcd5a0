// Stand-in for the MotionBlur image effect of Unity's Standard Assets, written from its callers in
// src/ (EffectController, BlurryMovement); it is not the original code. Nothing is rendered: it
// only holds its settings.
using UnityEngine;

[AddComponentMenu("Image Effects/Motion Blur")]
public class MotionBlur : MonoBehaviour
{
	/// <summary>How much of the previous frames is kept in the picture.</summary>
	public float blurAmount = 0.8f;
}
