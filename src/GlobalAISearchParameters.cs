using UnityEngine;

/// <summary>
/// Shared search tuning, found or created the same way as the movement parameters.
/// </summary>
public class GlobalAISearchParameters : MonoBehaviour {

	public int minPointsToVisit = 1;			//how many points the AI has to visit at least when investigating an area
	public int maxPointsToVisit = 2;			//how many patrolpoints the AI will visit when investigating the checkpoint area
	
	
	public bool searchWithNoPlayer = false;
	public int maxPointsToSearchNoPlayer = 1;
	public int minPointsToSearchNoPlayer = 0;
	public bool alwaysCheckAdjacentRoomsWhenNoPlayer = false;
	
	
	public float waitTimeBeforeBedOrCouch=2.5f;	//ExpectCatch duration on checkpoints
	public float waitTimeNotCatchingPlayer=2.5f;	//if player is not catched on first sight expectCatch dur over there + this value
	public int maxAdjacentRoomPatrols=1;			//maximum number of adjacent rooms AI will patrol
	

	private static GlobalAISearchParameters instance;

	public static GlobalAISearchParameters Instance {
		get{
			if(instance==null){
				GameObject glbl = GameObject.Find("Global AI Search Parameters");
				
				if(glbl){
					instance = glbl.GetComponent<GlobalAISearchParameters>();
				}
			
				if(instance == null){
					instance = (Instantiate(Resources.Load("_Prefabs/AI/Global AI Search Parameters", typeof(GameObject))) as GameObject).GetComponent<GlobalAISearchParameters>();
					instance.gameObject.name = "Global AI Search Parameters";
				}				
			}
			return instance;
		}
	}
	
	private void Awake(){
		if (!Application.isPlaying){
			return;
		}
		// Keeps the first instance; later duplicates destroy themselves.
		if(instance!=null && instance !=this){
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
