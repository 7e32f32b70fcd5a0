using UnityEngine;

/// <summary>
/// Holds the player's movement and situation states, reached through Instance.
/// </summary>
public class PlayerState : MonoBehaviour {
	
	//The different states the player  can have
	//Sneak = currently walking or running slow
	//Run = currently running (imagine that)
	public enum MovementState	{sneak, run, walk, idle};

	//normal = currently wandering around doing whatever
	//caught = being approached and in the death state / cutscene
	//hiding = hiding behind something, bush crates walls
	//looking = Looking at something prompt?
	public enum State
	{normal, caught, hiding, looking};

	//Current movement state
	public MovementState currentMovement = MovementState.walk;

	//The current state the player is in
	public State currentState;

	//We should have a way to determine if the player is currently inside a context specific object, for example our leanright is an extention of a player during a hiding spot
	//like crate or whatever

	//Glorified singleton, going to be reworked in the future.
	static PlayerState instance;
	
	//Would have be nice with a way to tell if the object was created dynamically or is a component
	bool wasCreatedDynamically=false;

	public float currentDrugLevel = 1;

	/// <summary>
	/// Finds the player by tag, or loads and spawns the player prefab when none exists. The lookup
	/// runs only in play mode; outside it the stored instance is returned as is.
	/// </summary>
	public static PlayerState Instance
	{
		get
		{
			if(Application.isPlaying)
			{
				//If the instance is not set / false
				if ( !instance )
				{
					//Find the player
					GameObject playerObject = GameObject.FindWithTag("Player");
					if ( playerObject ) {
						//Set the instance to our playerstate of the player, then finish their set ups (Stats)
						instance = playerObject.GetComponentInChildren<PlayerState>();
						}

					//If it couldnt be found i.e they are spawning into the game, then locate them initially
					else
					{
						// Debugging untagged prefabs
						playerObject =  Instantiate((Resources.Load("_Prefabs/Player", typeof(GameObject))) as GameObject) as GameObject;
						playerObject.name = "Player";
						Transform spawnPosition = GameState.Instance.initialSpawnPoint;
						// Placement falls back from the initial spawn point, to a special-case
						// Respawn, to the first Respawn inside a Zone; with none of these, the
						// prefab keeps its own position.
						if(spawnPosition)	// This will be null if GameState's spawnPointManager has not been updated to include the scene
						{
							Debug.Log("Using initial spawn point",spawnPosition);
							playerObject.transform.position = spawnPosition.position;
							playerObject.transform.rotation = spawnPosition.rotation;
						}
						else
						{
							// If there's no specified initial spawn point, find some other spawn point
							Transform spawnpoint = null;
							if(GameState.Instance.preferSpecialCaseSpawnpoints)
							{
                                foreach(GameObject go in GameObject.FindGameObjectsWithTag("Respawn"))
								{
                                    if(go.GetComponent<SpawnPoint>()&&go.GetComponent<SpawnPoint>().useThisInSpecialCase)
									{
                                        spawnpoint=go.transform;
										break;
									}
								}	
							}
							if(!spawnpoint)
							{
                        foreach(GameObject go in GameObject.FindGameObjectsWithTag("Respawn"))
                        {
                            Transform zoneTransform = TileHelper.FindTagFromTransform("Zone",go.transform);
										if(zoneTransform)
										{
                                spawnpoint=go.transform;
											break;
										}
									}
								}
							
							if(spawnpoint)
							{
						playerObject.transform.position = spawnpoint.transform.position;
								playerObject.transform.rotation = spawnpoint.transform.rotation;
							}
						}
						instance = playerObject.GetComponentInChildren<PlayerState>();
						instance.wasCreatedDynamically=true;
					}
					
					//Finish setting the player
					if(instance && playerObject) {
						// The state object is forced to sit at the player root with no offset.
						instance.transform.parent = playerObject.transform;
						instance.transform.localPosition = Vector3.zero;
						instance.transform.localRotation = Quaternion.identity;
					}
				}
			}
			return instance;
		}
	}



	
	void Awake()
	{
		//if not our instance and if its not us, then check if its still our instance but this time in awake (load time)
		if(instance && instance != this)
		{
			// A duplicate destroys its whole tagged parent, so a second player object removes
			// itself rather than replacing the first.
			if(transform.parent && transform.parent.gameObject.CompareTag("Player"))
			{
				if(!Application.isPlaying && wasCreatedDynamically)
				{
					DestroyImmediate(transform.parent.gameObject);
				}
				else
				{
					//If for some reason our instance is not there and it was not created dynamically then carry on as normal
					Destroy(transform.parent.gameObject);
				}
			}
			else
			{
				if(!Application.isPlaying && wasCreatedDynamically)
				{
					DestroyImmediate(gameObject);
				}
				else
				{
					Destroy(gameObject);
				}
			}
			return;
		}
		// The first instance to wake claims the slot; later ones are destroyed above.
		instance = this;
	}
	
}
