using UnityEngine;

//script activates gameobjects even if they are disabled

public class ActivateRecursivelyOnLevelWasLoaded : MonoBehaviour
{
	public string homeLevel;

	// Use this for initialization
	void Start ()
	{
		// Covers the first scene, where OnLevelWasLoaded does not fire for an object that is
		// already present.
		if (homeLevel == Application.loadedLevelName)
		{
			gameObject.SetActiveRecursively(true);
		}
	}
		
	void OnLevelWasLoaded()
	{
		gameObject.SetActiveRecursively(true);
	}
}
