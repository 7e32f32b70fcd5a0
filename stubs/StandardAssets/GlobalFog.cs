// Stand-in for the GlobalFog image effect of Unity's Standard Assets, written from its callers in
// src/ (FogChanger, FinalCutscene); it is not the original code. Nothing is rendered: it only
// holds its settings.
using UnityEngine;

[AddComponentMenu("Image Effects/Rendering/Global Fog")]
public class GlobalFog : MonoBehaviour
{
	/// <summary>Distance from the camera at which the fog starts.</summary>
	public float startDistance = 200f;

	/// <summary>How thick the fog is.</summary>
	public float globalDensity = 1f;

	/// <summary>How fast the height fog thins out upwards, and the height where it starts.</summary>
	public float heightScale = 100f;
	public float height = 0f;

	public Color globalFogColor = Color.grey;
}
