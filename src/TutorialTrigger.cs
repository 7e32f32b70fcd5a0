using UnityEngine;

/// <summary>
/// Forwards the player's entry into this zone to the player's TutorialController.
/// </summary>
public class TutorialTrigger : MonoBehaviour {

    private TutorialController tutorialController; // reference to the tutorial controller script

	// Use this for initialization
	void Start ()
    {
        tutorialController = GameObject.FindGameObjectWithTag("Player").GetComponent<TutorialController>();

        // Check is there is a connection between tutorial
        // controller and the player character
        if (!tutorialController)
        {
            Debug.LogWarning("Player is missing a tutorial controller");
            // Without a controller on the tagged Player the trigger turns itself off.
            gameObject.active = false;
        }
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // SendMessage reaches TutorialEvent on any component of the player object.
            other.gameObject.SendMessage("TutorialEvent", gameObject);
        }
    }

}
