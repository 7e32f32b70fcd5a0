// Stand-in for the BlurEffect image effect of Unity's Standard Assets, written from its callers
// in src/ (GameState, BlurVignetting, PauseGame); it is not the original code. Nothing is
// rendered: it only holds its settings.
using UnityEngine;

[AddComponentMenu("Image Effects/Blur")]
public class BlurEffect : MonoBehaviour
{
	/// <summary>Blur passes; more is blurrier.</summary>
	public int iterations = 3;

	/// <summary>How far apart each pass samples.</summary>
	public float blurSpread = 0.6f;
}
