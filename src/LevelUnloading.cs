using UnityEngine;
using System.Collections;

/* Destroys the desired gameobject (level) upon "walking through" the triggering object
 * Don't put it on the level itself otherwise it will destroy itself
*/

public class LevelUnloading : MonoBehaviour {
    public string GameObjectName;
    GameObject level;

    /// <summary>
    /// Without a name or a trigger, the object deactivates itself and never fires. GameObject.Find
    /// only returns active objects, so the level must already be active here or unloading just
    /// logs.
    /// </summary>
    void Awake() {
        if(GameObjectName == string.Empty) {
            Debug.LogWarning("Gameobject needs to be specified in order to unload scene");
            gameObject.active = false;
        } 
        else if(!gameObject.collider || !gameObject.collider.isTrigger) {
            Debug.LogWarning("Level unloader need to have a trigger");
            gameObject.active = false;
        } 
        else {
            level = GameObject.Find(GameObjectName);
        }
    }

    void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "Player") {
            StartCoroutine(UnloadLevel());
        }
    }

    IEnumerator UnloadLevel() {
        // Destroy is deferred to the end of the frame, so the rest of this coroutine still runs.
        Destroy(gameObject);
        if(level) {
            Destroy(level);
            Debug.Log("Unloading level " + GameObjectName + " completed");
        }
        else {
            Debug.Log("Level was not loaded on trigger " + this);
        }
        yield return null;
    }
}
