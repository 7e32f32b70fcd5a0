/*
 * Each frame, this applies SetAlertState to BehaviorRunner once when SetState is ticked. It then
 * copies the current alert state and WardenVision's three sight-range flags into public fields.
 */
using UnityEngine;
public class LookingAtUs : MonoBehaviour {
    
    public bool A;
    public bool B;
    public bool C;

    public bool SetState;
    public BehaviorRunner.AIAlertState SetAlertState;
    public BehaviorRunner.AIAlertState GetAlertState;

	void Start () {
	
	}
    void Update()
    {
        if (SetState)
        {
            gameObject.GetComponent<BehaviorRunner>().AlertState = SetAlertState;
            // The flag is cleared after use, so the state is written once per tick instead of
            // every frame.
            SetState = false;
        }
        GetAlertState = gameObject.GetComponent<BehaviorRunner>().AlertState;
        WardenVision vision = gameObject.GetComponent<WardenVision>();
        if (vision.IsInsideSightRangeA)
            A = true;
        else
            A = false;
        if (vision.IsInsideSightRangeB)
            B = true;
        else
            B = false;
        if (vision.IsInsideSightRangeC)
            C = true;
        else
            C = false;

    }
}
