/*
 * Sets the player to hiding when any collider enters this trigger and back to normal on any exit.
 * The object named Finish also marks the entering Player's GUI as won.
 */
using UnityEngine;

public class SetPlayerStateOnTriggerEnter : MonoBehaviour
{
	void OnTriggerEnter (Collider other)
	{
		PlayerState.Instance.currentState = PlayerState.State.hiding;
		if ( name == "Finish" && other.gameObject.tag == "Player" ) {
				other.gameObject.GetComponentInChildren<PlayerStateGUI> ().win = true;
		}
	}
	void OnTriggerExit (Collider other)
	{
		PlayerState.Instance.currentState = PlayerState.State.normal;
	}
}
