/*
 * Marks an interactable hiding spot with target points, warden destinations and viewing limits.
 * When interacted with while the game isn't paused, it passes itself to the player's
 * HideController.StartMovement.
 */
using UnityEngine;

public class HidingPlace : MonoBehaviour {
	
	public enum HidingPlaceType {couch, bed, desk, closet};
	
	public Transform[] targetPoints;
	public HidingPlace.HidingPlaceType hidingPlaceType;
	public Transform partToAnimate;
	public Transform wardenGoTo;
	public Transform wardenGoToClosetSearch;
	public Transform WardenGoToFindPlayer;
	
	public float minXViewingAngle = -10;
	public float maxXViewingAngle = 10;
	public float minYViewingAngle = -30;
	public float maxYViewingAngle = 30;
	
	GameObject player;
	
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player");	
	}
	
	void OnPlayerInteract () {
		if (!player.GetComponent<PauseGame>().pauseGame) {
			player.GetComponent<HideController>().StartMovement(this);
		}
	}

}
