using UnityEngine;

public class InitializePlayerForFog : MonoBehaviour {
	
	//script used to retrieve stuff from explorer and insert them into the scripts that need them
	
	public GameObject house;
	public GameObject outdoor;
	
	public GameObject house_portal;
	public GameObject outdoor_portal;
	
	
	GameObject mainPlayer;
	FogChanger fogChanger;
	
	// Use this for initialization
	void Start () 
	{
		// Copies the scene's fog markers onto the player's FogChanger, so the player needs that
		// component when the scene starts.
		mainPlayer = GameObject.FindGameObjectWithTag("Player");
		fogChanger = mainPlayer.GetComponent<FogChanger>();
			
		// FogChanger checks only outdoor for null, so house has to be set whenever outdoor is.
		fogChanger.house = house;
		fogChanger.outdoor = outdoor;
		
		fogChanger.outdoor_portal = outdoor_portal;
		fogChanger.house_portal = house_portal;
		
		
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
