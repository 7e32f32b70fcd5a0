/*
 * Draws a slider near the top right of the screen that sets the attached camera's field of view
 * between 1 and 180 degrees.
 */
using UnityEngine;

public class FieldOfViewTest: MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width - 110, 50, 100, 200));

        GUILayout.BeginVertical();

        GUILayout.Label("Field of view");
        camera.fieldOfView = GUILayout.HorizontalSlider(camera.fieldOfView, 1f, 180f);

        GUILayout.EndVertical();

        GUILayout.EndArea();
    }
}
