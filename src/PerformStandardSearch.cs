/*
 * Searches a point's hiding place once. Execute uses searchWeight and playerIsHere to choose
 * between catching the player, playing a search animation, waiting, or doing nothing, and sets
 * isDone when that finishes. Other code reads searchWeight against the two thresholds: at least 50
 * means a full search, at least 25 a visit. Alongside, a coroutine waits until every action on the
 * point is done and then recalculates the point's patrol.
 */
using System.Collections;
using UnityEngine;

public class PerformStandardSearch : PatrolPointAction {

	/// <summary>
	/// Execute compares only against SearchThreshold; VisitThreshold is used by code that picks
	/// which points to visit.
	/// </summary>
	public const int VisitThreshold = 25;
	public const int SearchThreshold = 50;

    public int searchWeight;
    public HidingPlace hidingPlace;
    public bool lastPoint = false;

    /// <summary>
    /// Set on the first Execute and never cleared here, so later arrivals only mark the action
    /// done.
    /// </summary>
    public bool isSearched;
	public bool playerIsHere = false;

    public override void Execute(AIPatrol aiPatrol, PatrolPoint patrolPoint) {
        if(!isSearched) {
            isDone = false;
            isSearched = true;

            // Unless this is the last point, the patrol is recalculated on arrival as well as
            // after the actions finish.
            if(!lastPoint) {
                patrolPoint.Parent.CalculatePatrol();
            }

            if(hidingPlace) {
                // WARNING HERE THAR BE SPAGHETTI MONSTERS

                if(playerIsHere) {
                    // Player here, type doesn't really matter
                    if(searchWeight >= SearchThreshold) {
                        Debug.Log("Checking, player is here!",this);
                        CheckPlaceWithPlayer(aiPatrol);
                    } else {
                        Debug.Log("NOT checking, player is here...", this);
                        StartCoroutine(WaitAWhile(aiPatrol));
                    }
                } else {
                    if(searchWeight >= SearchThreshold) {
                        Debug.Log("Checking, player is NOT here...", this);
                        StartCoroutine(CheckPlaceWithNoPlayer(aiPatrol));
                    } else {
                        Debug.Log("NOT checking, player is NOT here...", this);
                        isDone = true;
                    }
                }
            } else {
                // Without a hiding place there is nothing to check.
                isDone = true;
            }

            // Runs in every first-visit case, so the patrol is recalculated once all actions on
            // this point, not just this one, report done.
            StartCoroutine(CalculatePatrolWhenActionsDone(patrolPoint));

        } else {
            isDone = true;
        }
    }

    /// <summary>
    /// Hands the catch to the player's CatchThePlayer component, naming this warden and hiding
    /// place; nothing is handed over if no object is tagged Player, but isDone is set either way.
    /// </summary>
    private void CheckPlaceWithPlayer(AIPatrol aiPatrol) {
        GameObject player = GameObject.FindWithTag("Player");
        if(player) {
            CatchThePlayer ctp = player.GetComponentInChildren<CatchThePlayer>();
            ctp.warden = aiPatrol.transform;
            ctp.playerCaught = true;
            ctp.hidingPlace = hidingPlace;
        }
        isDone = true; // So the proper coroutine can execute now that the player is dying
    }

    private IEnumerator CheckPlaceWithNoPlayer(AIPatrol aiPatrol) {
        // Disabling AIPatrol halts patrolling while the animation plays; it is re-enabled after
        // the switch, and isDone follows one frame end later.
        aiPatrol.enabled = false;
        WardenAnimationEventHandler wardenAnimationEventHandler = aiPatrol.GetComponentInChildren<WardenAnimationEventHandler>();
        switch (hidingPlace.hidingPlaceType) {
            
            case (HidingPlace.HidingPlaceType.couch):
            case (HidingPlace.HidingPlaceType.bed): {
                    yield return new WaitForSeconds(GlobalAISearchParameters.Instance.waitTimeBeforeBedOrCouch);
                    Debug.DrawLine(aiPatrol.gameObject.transform.position, aiPatrol.gameObject.transform.position + hidingPlace.transform.right, Color.white, 5.0f);
                    Debug.DrawLine(aiPatrol.gameObject.transform.position, aiPatrol.gameObject.transform.position + aiPatrol.gameObject.transform.forward, Color.black, 5.0f);
                    // Under 45 degrees between the place's right vector and the warden's facing
                    // plays the direct check; otherwise the sign of the flattened cross product
                    // tells which side the warden is turned to and picks between the two turning
                    // variants.
                    float lookAngle = Vector3.Angle(hidingPlace.transform.right, aiPatrol.gameObject.transform.forward);
                    if(lookAngle < 45.0f) {
                        yield return StartCoroutine(wardenAnimationEventHandler.CheckSofaNoPlayerDirect(false, 0.0f, false));
                    } else {
                        Vector3 vPoint = hidingPlace.transform.right;
                        Vector3 vWarden = aiPatrol.gameObject.transform.forward;
                        vPoint.y = 0.0f;
                        vWarden.y = 0.0f;
                        if(Vector3.Cross(vPoint, vWarden).y > 0.0f) {
						    yield return StartCoroutine(wardenAnimationEventHandler.CheckSofaNoPlayerDirect(true, 60.0f, true));
                        } else {
                            yield return StartCoroutine(wardenAnimationEventHandler.CheckSofaNoPlayerDirect(true, 50.0f, false));
                        }
                    }
                break;
            }
            case (HidingPlace.HidingPlaceType.desk): {
                    yield return StartCoroutine(wardenAnimationEventHandler.MoveToPointBeforeSearch(hidingPlace.wardenGoTo));
                    yield return StartCoroutine(wardenAnimationEventHandler.CheckTableNoPlayerDirect());
                break;
            }
            case (HidingPlace.HidingPlaceType.closet): {
                    yield return StartCoroutine(wardenAnimationEventHandler.RotateTowardDoor(hidingPlace.wardenGoToClosetSearch));
                    
                    yield return StartCoroutine(wardenAnimationEventHandler.CheckClosetNoPlayer(hidingPlace.GetComponentInChildren<Animation>()));
                break;
            }
        }
        // Hiding place types without a case reach here without any animation.
        aiPatrol.enabled = true;
        yield return new WaitForEndOfFrame();
        isDone = true;
    }

    /// <summary>
    /// Used when the player is here but the weight is below SearchThreshold: the agent stands for
    /// waitTimeNotCatchingPlayer, then goes on without catching.
    /// </summary>
    private IEnumerator WaitAWhile(AIPatrol aiPatrol) {
        aiPatrol.enabled = false;

        yield return new WaitForSeconds(GlobalAISearchParameters.Instance.waitTimeNotCatchingPlayer);

        aiPatrol.enabled = true;
        isDone = true;
    }

    /// <summary>
    /// Polls at each frame end; if an action on the point never sets isDone, the recalculation
    /// never runs.
    /// </summary>
    private IEnumerator CalculatePatrolWhenActionsDone(PatrolPoint patrolPoint) {
        bool readyToCalculate = false;
        do {
            yield return new WaitForEndOfFrame();
            readyToCalculate = patrolPoint.actions.TrueForAll(x => x.isDone);
        } while (!readyToCalculate);

        patrolPoint.Parent.CalculatePatrol();
    }
}
