// Stand-in for the Vignetting image effect of Unity's Standard Assets, in the form this project
// uses (with a tint colour). Written from its callers in src/ (PanicMode, GameState,
// BlurVignetting, AltTunnelVision, Balance_minigame, VignetteTest); it is not the original code.
// Nothing is rendered: it only holds its settings.
using UnityEngine;

[AddComponentMenu("Image Effects/Vignetting")]
public class Vignetting : MonoBehaviour
{
	/// <summary>How strongly the screen's edges are darkened.</summary>
	public float intensity = 0.375f;

	/// <summary>The colour the edges are darkened towards (a field, so its channels can be changed in place).</summary>
	public Color tint = Color.black;
}
