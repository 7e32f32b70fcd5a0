using UnityEngine;
using System.Collections;
using UnityEngine.SocialPlatforms;

public class DontDestroyOnLoadScript : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // DontDestroyOnLoad only works on root objects, so the object is unparented first.
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
	}

    void OnLevelWasLoaded() {
        // A wait from an earlier load is dropped, so only one polls for the camera.
        StopAllCoroutines();
        StartCoroutine(MoveToCameraWhenAvailable());
    }

    /// <summary>
    /// Polls at the end of each frame until an "EndSceneCamera" object appears in the loaded scene,
    /// then snaps to its pose.
    /// </summary>
    IEnumerator MoveToCameraWhenAvailable() {
        GameObject cameraGameObject = GameObject.FindWithTag("EndSceneCamera");

        while (!cameraGameObject)
        {
            yield return new WaitForEndOfFrame();

            cameraGameObject = GameObject.FindWithTag("EndSceneCamera");
        }

        transform.position = cameraGameObject.transform.position;
        transform.rotation = cameraGameObject.transform.rotation;
    }
	
}
