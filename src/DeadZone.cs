/*
 * Reloads the checkpoint at the current drug level when a Player-tagged collider enters.
 */
using UnityEngine;

public class DeadZone : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider other){
		if(other.tag == "Player"){
			GameState.Instance.LoadFromCheckpointSameDrugLevel();
		}
	}
}
