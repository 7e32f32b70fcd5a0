// Stand-in for the NoiseEffect image effect of Unity's Standard Assets, written from its caller in
// src/ (NoiseTest); it is not the original code. Nothing is rendered: it only holds its settings.
using UnityEngine;

[AddComponentMenu("Image Effects/Noise/Noise")]
public class NoiseEffect : MonoBehaviour
{
	/// <summary>The range the film grain's strength is picked from each frame.</summary>
	public float grainIntensityMin = 0.1f;
	public float grainIntensityMax = 0.2f;
}
