/*
 * Zeroes both grain limits of the noise effect at Start, so it begins with no grain, then shows a
 * slider at the top right that sets the maximum grain intensity from 0 to 5.
 */
using UnityEngine;

/// <summary>
/// Guarantees the NoiseEffect exists on this object for the lookups below.
/// </summary>
[RequireComponent(typeof(NoiseEffect))]
public class NoiseTest: MonoBehaviour
{
	public NoiseTest()
	{
	}

	private void Start()
	{
		camera.GetComponent<NoiseEffect>().grainIntensityMin = 0;
		camera.GetComponent<NoiseEffect>().grainIntensityMax = 0;
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		GUILayout.BeginArea(new Rect(Screen.width - 110, 150, 100, 200));

		GUILayout.BeginVertical();

		GUILayout.Label("Noise");
		camera.GetComponent<NoiseEffect>().grainIntensityMax = GUILayout.HorizontalSlider(camera.GetComponent<NoiseEffect>().grainIntensityMax, 0f, 5f);

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
