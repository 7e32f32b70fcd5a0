using UnityEngine;

public class SpawnWarden : MonoBehaviour {
	
	public GameObject warden;
	public Transform destination;
	
	public GameObject wardenInstance;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Matches the Player by object name, not by tag as the sound triggers do.
		if(other.gameObject.name=="Player")
		{
			wardenInstance = (GameObject)Instantiate(warden, destination.position, destination.rotation);
			// Patrol, door inspection and the behaviour tree are switched off so the spawned
			// warden only follows AIGoto.
			wardenInstance.GetComponent<AIPatrol>().enabled = false;
			
			wardenInstance.GetComponent<OpenDoorInspector>().enabled = false;
			wardenInstance.GetComponent<BehaviorRunner>().enabled = false;
			
			// AIGoto is tuned here for the scripted tutorial run.
			wardenInstance.GetComponent<AIGoto>().distancePercentageThreshold = -1.0f;
			wardenInstance.GetComponent<AIGoto>().targetReached = 0.5f;
			
			// Switched off once the warden is spawned, so the trigger can only ever fire once.
			gameObject.active = false;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.name=="Player")
		{
		}
	}
}
