using UnityEngine;

/// <summary>
/// Shared movement tuning read through Instance; overallSpeedModifier scales all four speeds, e.g.
/// 1.2 × walkSpeed 0.95 = 1.14.
/// </summary>
public class GlobalAIMovementParameters : MonoBehaviour {

	private static GlobalAIMovementParameters instance;


	public float WalkSpeedModified {
		get{
			return overallSpeedModifier * walkSpeed;
		}
	}
	public float RunSpeedModified {
		get{
			return overallSpeedModifier * runSpeed;
		}
	}
	public float WalkRotationSpeedModified {
		get{
			return overallSpeedModifier * walkRotationSpeed;
		}
	}
	public float RunRotationSpeedModified {
		get{
			return overallSpeedModifier * runRotationSpeed;
		}
	}

	public float overallSpeedModifier = 1.0f;


	/////////walking
	public float walkSpeed = 0.95f;				//speed walking on full patrol
	public float runSpeed = 2.85f;				//speed running on full patrol

	public float walkRotationSpeed = 1.0f;		//rotation speed walking on full patrol
	public float runRotationSpeed = 2.0f;		//rotation speed running on full patrol

	public float runTime = 3.00f;				//time ai is running when he spotter player > 25 && < 70 ($)
	public float reconstitutionTime=15.00f;		//time ai needs when substance <75 and he needs time to catch breath


	public static GlobalAIMovementParameters Instance {
		get{
			// Looks for a scene object by name first and only loads the prefab if none exists, so
			// one instance serves every guard.
			if(instance==null){
				GameObject glbl = GameObject.Find("Global AI Movement Parameters");
				
				if(glbl){
					instance = glbl.GetComponent<GlobalAIMovementParameters>();
				}
			
				if(instance == null){
					instance = (Instantiate(Resources.Load("_Prefabs/AI/Global AI Movement Parameters", typeof(GameObject))) as GameObject).GetComponent<GlobalAIMovementParameters>();
					instance.gameObject.name = "Global AI Movement Parameters";
				}				
			}
			return instance;
		}
	}
	
	
	
	void Awake(){
		// Awake can run in the editor; the singleton is only claimed during play.
		if (!Application.isPlaying){
			return;
		}
		// A second copy, e.g. from a newly loaded scene, destroys itself so the one kept by
		// DontDestroyOnLoad stays in use.
		if(instance!=null && instance !=this){
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
