using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

/* Loads the level when the player moves into the trigger of the object)
 * This piece of code ideally should only be on one type of object per level.
*/

public class LevelLoading : MonoBehaviour {
    public string SceneName;
    public List<GameObject> gameObjectsToActivate = new List<GameObject>(); // This feels like a hack, but I can't find a way to get around this
    public bool loadAdditively = true;
    HideController hideControllerScript;

    void Awake() {
        // This is a global setting; Low favours frame rate over loading speed for every background
        // load.
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        if(SceneName == string.Empty) {
            Debug.LogWarning("Scene name needs to be specified in order to load scene");
        }
        if(!gameObject.collider || !gameObject.collider.isTrigger) {
            Debug.LogWarning("Level loader need to have a trigger");
        }

        // This throws at Awake unless an object tagged Player with a HideController exists.
        hideControllerScript = GameObject.FindGameObjectWithTag("Player").GetComponent<HideController>();
    }
	
    void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "Player") {
            StartCoroutine (LoadLevel());
            // Disabling the collider after starting the load makes this trigger fire only once, so
            // re-entering cannot start a second load.
            gameObject.collider.enabled = false;
        }
    }

    /// <summary>
    /// Records where to resume, waits for the scene's stream if it is not yet available, then
    /// either loads the scene additively or reloads from a checkpoint, and finally activates the
    /// listed objects.
    /// </summary>
    IEnumerator LoadLevel() {
        GameState.Instance.levelToLoad = SceneName;
        GameState.Instance.lastPlayerPosition = GameObject.FindWithTag("Player").transform.position;

        GameState.Instance.lastPlayerDrugLevel = PlayerState.Instance.currentDrugLevel;

        if(!Application.CanStreamedLevelBeLoaded(SceneName)) {
            // Gameplay is frozen while waiting. The loop yields WaitForEndOfFrame, which still
            // advances at timeScale 0, where a scaled wait would not.
            Time.timeScale = 0;
            GameState.Instance.player.GetComponent<PauseGame>().enabled = false; // Disable Pause Script otherwise there could be some weirdness
            Transform loadingGUITextTransform = transform.Find("LoadingGUIText"); // Get the loading GUI text
            GUIText loadingGUIText = null;

            if(loadingGUITextTransform) { // Double check that it exists and find it
                loadingGUIText = loadingGUITextTransform.GetComponent<GUIText>();
            }

            if(loadingGUIText) { // Start loading gui
                loadingGUIText.enabled = true;
            }

            while(!Application.CanStreamedLevelBeLoaded(SceneName)) { // Showing loading percentage if any, while level isn't loaded
                if(loadingGUIText) {
                    // Progress is 0 to 1, floored to a whole percent, so 0.437 shows "Loading:
                    // 43%".
                    loadingGUIText.text = string.Format("Loading: {0:0}%", Mathf.FloorToInt(Application.GetStreamProgressForLevel(SceneName) * 100));
                }
                yield return new WaitForEndOfFrame();
            }

            if(loadingGUIText) { // Stop loading gui
                loadingGUIText.enabled = false;
            }
            Time.timeScale = 1;
            GameState.Instance.player.GetComponent<PauseGame>().enabled = true;
        }

        if(loadAdditively) {
            Debug.Log("Loading level " + SceneName + " additively starting now");

            yield return Application.LoadLevelAdditiveAsync(SceneName);

            yield return new WaitForEndOfFrame();
            if(SceneName == "level1_zone1") { // Start tutorial minigame
                hideControllerScript.startMinigameTutorial = true;
            }
            else { // Don't start tutorial minigame
                hideControllerScript.startMinigameTutorial = false;
            }
            // The scan is started separately so this coroutine does not wait for it. It only
            // begins once an AstarPath object is active.
            StartCoroutine(ScanGraphsWhenAstarPathActive());
        }
        else {
            Debug.Log("Loading level " + SceneName + " non-additively starting now");

            GameState.Instance.preferSpecialCaseSpawnpoints = true;
            // The state stored at the top of LoadLevel is set before this call.
            GameState.Instance.LoadFromCheckpointSameDrugLevel();
        }

        Debug.Log("Loading level " + SceneName + " completed");

        // This runs after either branch. Destroyed or unset entries are skipped.
        foreach(GameObject go in gameObjectsToActivate) {
            if(go) {
                go.active = true; // This feels like a bit of a hack
            }
        }
    }

    /// <summary>
    /// This polls each frame until AstarPath.active is set. It then runs ScanLoop to completion
    /// within a single frame and logs each progress step.
    /// </summary>
    IEnumerator ScanGraphsWhenAstarPathActive() {
        Debug.Log("Waiting until an AstarPath object exists", AstarPath.active);
        while(!AstarPath.active) {
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("AstarPath object exists now", AstarPath.active);
        foreach(Progress progress in AstarPath.active.ScanLoop()) {
            Debug.Log("Scanning... " + progress.description + " - " + (progress.progress*100f).ToString("0") + "%");
        }
    }
}
