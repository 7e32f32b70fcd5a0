/*
 * Trigger volume: when an object tagged Player enters it, clears lockYPosition on the
 * Player-tagged object's InputController.
 */
using UnityEngine;

public class DeactivatePlayersLockYPosition : MonoBehaviour
{
	GameObject player;
	InputController playerControllerScript;
	
	void Start ()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		playerControllerScript = player.GetComponent<InputController>();
	}
	
	void Update ()
	{
	
	}
	
	void OnTriggerEnter (Collider other)
	{
		if(other.gameObject.tag == "Player")
		{
			playerControllerScript.lockYPosition = false;	
		}
	}
}
