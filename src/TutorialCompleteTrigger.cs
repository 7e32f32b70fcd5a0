using UnityEngine;

public class TutorialCompleteTrigger : MonoBehaviour {

	/// <summary>
	/// Set once when the player enters the trigger and never reset here.
	/// </summary>
	public bool tutorialComplete;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player"){
			tutorialComplete = true;
			// The player's TutorialController shows its last hint and switches itself off.
			other.gameObject.SendMessage("LookWindow");
		}
	}
}
