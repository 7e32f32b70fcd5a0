/*
 * Each frame asks SpawnPoint.FindSpawnPointFrom for the spawn point matching the player's
 * position, keeps that point's parent as the zone, and draws the zone transform as a text label.
 */
using UnityEngine;

public class GUIShowCurrentZone : MonoBehaviour {
	public GameObject player;
	public Transform zone;
	public GameObject point;

	// Use this for initialization
	void Start () {
		if(player == null)
			player = GameObject.FindWithTag("Player");
	}
	
	// Update is called once per frame
	void Update () {
		Transform sp = SpawnPoint.FindSpawnPointFrom(player.transform.position);
		// When no spawn point is found, the previous point and zone are kept.
		if(sp){
			point = sp.gameObject;
			zone = point.transform.parent;
		}
	}

	void OnGUI () {
		if(zone)
			GUI.Label(new Rect(300, 10, 100, 20), zone.ToString());
	}
}
