using UnityEngine;
using System.Collections;

/// <summary>
/// When the player enters, plays the floor-change video and loads the trigger's floor in the background.
/// </summary>
public class NextLevel : MonoBehaviour {

    private float duration;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Collision with GotoNextFloor trigger: ", other);

        if (other.CompareTag("Player"))
        {
            GotoNextFloorTrigger trigger = GetComponent<GotoNextFloorTrigger>();
            trigger.enabled = true;
            duration = trigger.video.duration;
            StartCoroutine(NextLevelLoad());

        }

    }

    IEnumerator NextLevelLoad()
    {
        // The floor must finish streaming before it can be loaded.
        while (!Application.CanStreamedLevelBeLoaded(GetComponent<GotoNextFloorTrigger>().floorLevelName))
        {
            yield return new WaitForEndOfFrame();
        }
        Application.LoadLevelAsync(GetComponent<GotoNextFloorTrigger>().floorLevelName);

        // Waits for the length of the video, then stops it and removes this trigger.
        yield return new WaitForSeconds(duration);

        GotoNextFloorTrigger trigger = GetComponent<GotoNextFloorTrigger>();
        trigger.video.Stop();
        trigger.enabled = false;

        Destroy(gameObject);

    }

}
