/*
 * When ShowDebug is set, draws the player's state, a win message once win is true, and a top-right
 * slider that reads and writes PlayerState.Instance.currentDrugLevel between 0.5 and 3.9.
 */
using UnityEngine;

public class PlayerStateGUI : MonoBehaviour
{
	public bool win;
	public bool ShowDebug;

	void OnGUI(){

		if (ShowDebug) {
			
			GUI.TextField(new Rect(10,50,200,40), PlayerState.Instance.currentState.ToString());
	
			if(win)
			{
				GUI.TextField(new Rect((Screen.width/2) -100, (Screen.height/2)-100, 200,40), "YOU WIN !!!1");
			}

			GUILayout.BeginArea (new Rect (Screen.width - 110, 0, 100, 200));
			GUILayout.BeginVertical ();
			GUILayout.Label ("Drug level");
			
			PlayerState.Instance.currentDrugLevel = GUILayout.HorizontalSlider (
				PlayerState.Instance.currentDrugLevel,
				0.5f,
				3.9f);
			GUILayout.EndVertical ();
			GUILayout.EndArea ();
		}
	}
}
