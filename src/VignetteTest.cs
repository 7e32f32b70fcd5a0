/*
 * Draws a slider near the top right that sets the Vignetting intensity between 0.1 and 50.
 * RequireComponent makes sure a Vignetting component exists on this object for that lookup.
 */
using UnityEngine;

[RequireComponent(typeof(Vignetting))]
public class VignetteTest: MonoBehaviour
{
    public VignetteTest()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width - 110, 100, 100, 200));

        GUILayout.BeginVertical();

        GUILayout.Label("Vignette");
        camera.GetComponent<Vignetting>().intensity = GUILayout.HorizontalSlider(camera.GetComponent<Vignetting>().intensity, 0.1f, 50f);

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
