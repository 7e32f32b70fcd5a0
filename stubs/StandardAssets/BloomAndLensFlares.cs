// Stand-in for the BloomAndLensFlares image effect of Unity's Standard Assets, written from its
// callers in src/ (BlindingLight, Portal, SinglePortal); it is not the original code. Nothing is
// rendered: it only holds its settings (the "Threshhold" spelling is the one callers use).
using UnityEngine;

[AddComponentMenu("Image Effects/Bloom and Glow/BloomAndFlares")]
public class BloomAndLensFlares : MonoBehaviour
{
	/// <summary>How bright the glow around bright areas is.</summary>
	public float bloomIntensity = 1.0f;

	/// <summary>The brightness above which a pixel glows.</summary>
	public float bloomThreshhold = 0.5f;
}
