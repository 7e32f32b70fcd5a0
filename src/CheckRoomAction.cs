/*
 * Makes the agent check a room when it reaches this patrol point. Execute builds a temporary
 * Patrol for the room, gives its points search weights, and starts WaitForRoomPatrolToFinish. That
 * coroutine pushes the patrol onto the AIPatrol, waits until its points are handled, pops it and
 * calls CleanUp. Running checks share the AIPatrol's roomsBeingChecked collection and
 * adjacentRoomPatrols counter: Execute adds the room, the coroutine raises the counter for
 * adjacent-room checks, and CleanUp undoes both. An adjacent-room patrol has one point by a door,
 * holding a new temporary CheckRoomAction for the neighbouring room, so checks can chain from room
 * to room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;
using Random = UnityEngine.Random;

public class CheckRoomAction : PatrolPointAction {

    public Room roomToCheck;
    /// <summary>
    /// Execute overwrites this with the patrol it builds, and CleanUp destroys that patrol's
    /// GameObject when the action is temporary.
    /// </summary>
    public Patrol patrol; //the patrol that checks the room
    /// <summary>
    /// Set on actions created by an adjacent-room check; such an action destroys its own GameObject
    /// and its patrol in CleanUp.
    /// </summary>
    [HideInInspector]
    public bool isTemporary;
    public bool debugDoneState = true;
    /// <summary>
    /// True from Execute until CleanUp, and OnDrawGizmos draws only while it is set.
    /// </summary>
    public bool running = false;
    private AIPatrol currentAIPatrol;
    /// <summary>
    /// Points given a visit weight in the hiding-place branch; PatrolPointPathsFound maps path
    /// indexes back into this list by position.
    /// </summary>
    private List<PatrolPoint> pointList;
    /// <summary>
    /// Records whether this run is an adjacent-room check, so CleanUp lowers adjacentRoomPatrols
    /// only for a run that raised it.
    /// </summary>
    private bool adjacentRoomPatrol;

    public void Start() {
        running = false;
    }

    /// <summary>
    /// Colours each point of the room patrol, unusedPoints included (Union drops duplicates),
    /// testing in order: green once every action is done and the point is searched, yellow for a
    /// weight of at least 50, blue for at least 25, red below that.
    /// </summary>
    public void OnDrawGizmos() {
        if (debugDoneState && running && roomToCheck && patrol) {
            foreach (var point in patrol.points.Union(patrol.unusedPoints)) {
                if (point.actions.TrueForAll(y => y.isDone) && point.GetComponent<PerformStandardSearch>().isSearched) {
                    Gizmos.color = Color.green;
                }
                else if (point.GetComponent<PerformStandardSearch>().searchWeight >= PerformStandardSearch.SearchThreshold) {
                    Gizmos.color = Color.yellow;
                }
                else if (point.GetComponent<PerformStandardSearch>().searchWeight >= PerformStandardSearch.VisitThreshold) {
                    Gizmos.color = Color.blue;
                }
                else {
                    Gizmos.color = Color.red;
                }
                Gizmos.DrawCube(point.transform.position + Vector3.up, Vector3.one * 0.3f);
            }
        }
    }

    /// <summary>
    /// Turns the per-target path lengths of a MultiTargetPath into search weights, shorter paths
    /// lower. Each path's index is paired with the pointList entry at the same position, so the
    /// paths must come in pointList order, and Max and Min need at least one path.
    /// </summary>
    private void PatrolPointPathsFound(Path p) {
        MultiTargetPath mp = p as MultiTargetPath;

        Dictionary<Vector3[], KeyValuePair<int, float>> pathLengths = new Dictionary<Vector3[], KeyValuePair<int, float>>();

        int index = 0;

        foreach (Vector3[] v in mp.vectorPaths) {
            float d = 0;
            for (int i = 1; i < v.Length; i++) {
                d += Vector3.Distance(v[i - 1], v[i]);
            }
            pathLengths.Add(v, new KeyValuePair<int, float>(index++, d));
        }

        // Weights from 38 to 49 stay at or above VisitThreshold (25) and below SearchThreshold
        // (50), so these points are visited but not fully searched.
        float rangeLowerWeight = 38f;
        float rangeUpperWeight = 49f;
        float maxPathLength = pathLengths.Max(kv => kv.Value.Value);
        float minPathLength = pathLengths.Min(kv => kv.Value.Value);
        float denominator = maxPathLength - minPathLength;

        foreach (var kv in pathLengths) {
            PerformStandardSearch search = pointList[kv.Value.Key].GetComponent<PerformStandardSearch>();
            float pathLength = kv.Value.Value;
            // Normalises each length to 0..1 between shortest and longest; lengths 10, 20 and 30
            // give 0, 0.5 and 1, so Lerp gives 38, 43.5 and 49, floored to 38, 43 and 49.
            float newPathLength = (pathLength - minPathLength) / denominator;
            // When every path has the same length the denominator is zero and 0/0 is NaN, so those
            // points take the middle value: Lerp gives 43.5, floored to 43.
            if (float.IsNaN(newPathLength)) {
                newPathLength = 0.5f;
            }
            search.searchWeight = Mathf.FloorToInt(Mathf.Lerp(rangeLowerWeight, rangeUpperWeight, newPathLength));
        }

        StartCoroutine(WaitForRoomPatrolToFinish(currentAIPatrol));
    }

    /// <summary>
    /// Runs when the agent reaches this point but does not wait here; the work ends in the
    /// WaitForRoomPatrolToFinish coroutine, and isDone stays false until CleanUp.
    /// </summary>
    public override void Execute(AIPatrol aiPatrol, PatrolPoint patrolPoint) {
        // Another CheckRoom is already going...
        if (aiPatrol.roomsBeingChecked.Contains(roomToCheck)) {
            // The room's mark and the adjacent-room count belong to the other check: this one
            // counts no patrol and marks the room too, so CleanUp takes back only its own.
            adjacentRoomPatrol = false;
            aiPatrol.roomsBeingChecked.Add(roomToCheck);
            CleanUp(aiPatrol);
            return;
        }
        // Claiming the room now keeps other checks, including the adjacent-room door loop below,
        // from starting on it while this one runs.
        aiPatrol.roomsBeingChecked.Add(roomToCheck);
        currentAIPatrol = aiPatrol;

        isDone = false;
        running = true;

        // A room with no hiding places always gets the adjacent-room check, because there is
        // nothing in it to search.
        int hidingPlaceCount = roomToCheck.GetComponentsInChildren<HidingPlace>().Length;

        // If we are in the same room, we do not wish to do a default check
        bool wardenRoomPlayerRoomSame = false;
        // If no object is tagged Player or the player is in no room, the flag stays false, as if
        // the player were elsewhere.
        var player = GameObject.FindWithTag("Player");
        if (player) {
            Room playerRoom = Room.FindCurrentRoom(player.transform.position);
            if (playerRoom) {
                wardenRoomPlayerRoomSame = (playerRoom == roomToCheck);
            }
        }

        // && binds tighter than ||, so this is (below the adjacent-patrol limit and
        // alwaysCheckAdjacentRoomsWhenNoPlayer set and player elsewhere) or no hiding places; with
        // zero hiding places the limit is not checked.
        if (aiPatrol.adjacentRoomPatrols < GlobalAISearchParameters.Instance.maxAdjacentRoomPatrols
            && (GlobalAISearchParameters.Instance.alwaysCheckAdjacentRoomsWhenNoPlayer && !wardenRoomPlayerRoomSame)
            || hidingPlaceCount == 0) {

            // ADJACENT ROOM PATROL
            adjacentRoomPatrol = true;

            // This is a special case. We check one adjacent room (that has
            // not yet been checked) and continue with our rounds

            int counter = 0;

            // Needs a scene object named Patrols to parent the new patrol object under.
            GameObject go = new GameObject(roomToCheck.gameObject.name + " ARP");
            go.transform.parent = GameObject.Find("Patrols").transform;
            patrol = go.AddComponent<Patrol>();
            patrol.PatrolType = Patrol._patrolType.room;

            // Doors are tried nearest first, measured from this action's position, so the room
            // beyond the closest door that is not being checked is chosen.
            List<DoorHandle> doors = new List<DoorHandle>(roomToCheck.doorHandles.OrderBy(x => Vector3.Distance(x.transform.position, transform.position)));

            foreach (DoorHandle door in doors) {
                Room adjacentRoom;
                Vector3 startPosition;
                // Each door joins a positive-Z and a negative-Z room; the room on the far side is
                // the one to visit, and the side roomToCheck is on picks which of the door's two
                // warden start markers is used.
                if (roomToCheck == door.roomPositiveZ) {
                    adjacentRoom = door.roomNegativeZ;
                    startPosition = door.WardenStartPosInside.transform.position;
                }
                else {
                    adjacentRoom = door.roomPositiveZ;
                    startPosition = door.WardenStartPosOutside.transform.position;
                }

                bool inUse = aiPatrol.roomsBeingChecked.Contains(adjacentRoom);

                // Room in use... Futile to check it now
                if (inUse) {
                    continue;
                }

                // The counter rises only when a point is made, and the loop breaks right after, so
                // the single point is always named P1.
                GameObject temporaryPoint = new GameObject(go.name + ".P" + (++counter));
                temporaryPoint.transform.parent = go.transform;

                PerformStandardSearch pss = temporaryPoint.AddComponent<PerformStandardSearch>();
                // Weight 25 makes this a visit: WaitForRoomPatrolToFinish needs it searched, and
                // PerformStandardSearch, finding it below 50, runs no full search.
                pss.searchWeight = PerformStandardSearch.VisitThreshold;

                PatrolPoint pp = temporaryPoint.AddComponent<PatrolPoint>();
                // The nested action checks the adjacent room when the agent gets here; being
                // temporary, it destroys this point's GameObject and its own patrol when it
                // finishes.
                CheckRoomAction cra = temporaryPoint.AddComponent<CheckRoomAction>();
                cra.roomToCheck = adjacentRoom;
                cra.isTemporary = true;

                startPosition.y = 0.2f;
                temporaryPoint.transform.position = startPosition;

                pp.actions.Add(pss);
                pp.actions.Add(cra);

                patrol.points.Add(pp);

                // Only one adjacent room is queued per check; if every adjacent room is being
                // checked, the patrol stays empty and WaitForRoomPatrolToFinish ends at once.
                break; // IMPORTANT!!!
            }

            patrol.CenterParent();

            StartCoroutine(WaitForRoomPatrolToFinish(aiPatrol));

        } else {

            // NON-ADJACENT PATROL
            adjacentRoomPatrol = false;

            // If no patrol comes back, this branch starts no coroutine.
            patrol = roomToCheck.CreateAndAssignPatrolFromHidingPlaces();

            // Create a patrol from the hiding places
            if (patrol) {

                int desiredAmountOfPoints = 1;

                // Random.Range on ints excludes its upper bound, hence the +1: with
                // minPointsToVisit 1, maxPointsToVisit 3 and two points, the pick is 1, 2 or 3,
                // capped to 2.
                if (wardenRoomPlayerRoomSame) {
                    // In the same room, let's get all the points.
                    desiredAmountOfPoints = patrol.points.Count;
                } else {
                    // This should be a random number
                    desiredAmountOfPoints = Mathf.Min(patrol.points.Count, Random.Range(GlobalAISearchParameters.Instance.minPointsToVisit, GlobalAISearchParameters.Instance.maxPointsToVisit + 1));
                }

                List<PatrolPoint> patrolPointList = new List<PatrolPoint>(patrol.points);

                if (wardenRoomPlayerRoomSame) { // If player is in the same room as the warden, let's decide that point without RNG
                    try {
                        // First throws InvalidOperationException when no point has playerIsHere,
                        // which the catch absorbs. The point it finds takes one of the desired
                        // points and leaves the list, so the shuffled loop below cannot overwrite
                        // its weight.
                        PerformStandardSearch pss = patrolPointList.Select(x => x.GetComponent<PerformStandardSearch>()).First(x => x.playerIsHere);
                        // Below SearchThreshold with the player present, PerformStandardSearch
                        // only waits at this point instead of catching the player.
                        pss.searchWeight = PerformStandardSearch.VisitThreshold;
                        PatrolPoint pp = pss.GetComponent<PatrolPoint>();
                        patrolPointList.Remove(pp);
                        desiredAmountOfPoints--;
                    } catch (System.InvalidOperationException) { } // If no points were found (no playerIsHere bool set..), just ignore.
                }

                float rangeLowerWeight = 38f;
                float rangeUpperWeight = 49f;

                // Shuffle the point list = get random point each run of the following foreach-loop
                patrolPointList = patrolPointList.OrderBy(x => UnityEngine.Random.value).ToList();

                // The first desiredAmountOfPoints of the shuffled points get 38 (a visit) and the
                // rest get 0, which is below VisitThreshold, so the filter below drops them.
                foreach (PatrolPoint pp in patrolPointList) {
                    var point = pp.GetComponent<PerformStandardSearch>();
                    if (desiredAmountOfPoints > 0) {
                        point.searchWeight = Mathf.FloorToInt(rangeLowerWeight);
                        desiredAmountOfPoints--;
                    } else {
                        point.searchWeight = 0;
                    }
                }

                // Keeps only the points just given 38, because the player's point is excluded by
                // playerIsHere although it holds weight 25.
                pointList = new List<PatrolPoint>(patrol.points.Where(x => x.GetComponent<PerformStandardSearch>().searchWeight >= PerformStandardSearch.VisitThreshold && !x.GetComponent<PerformStandardSearch>().playerIsHere));
                Vector3[] v = new Vector3[pointList.Count];
                for (int i = 0; i < v.Length; i++) {
                    v[i] = pointList[i].transform.position;
                    v[i].y = 0.2f;
                }

                int specialCount;
                // Draws how many points get a full search, with the same +1 so
                // maxPointsToSearchNoPlayer is inclusive; they are the first of pointList, which
                // follows patrol.points order rather than the shuffle.
                if (wardenRoomPlayerRoomSame || GlobalAISearchParameters.Instance.searchWithNoPlayer) {
                    specialCount = Random.Range(GlobalAISearchParameters.Instance.minPointsToSearchNoPlayer, GlobalAISearchParameters.Instance.maxPointsToSearchNoPlayer+1);
                } else {
                    specialCount = 0;
                }
                
                if (pointList.Count > 0) {

                    // distances is a lazy query, evaluated again for Min and for Max.
                    var distances = pointList.Select(x => Vector3.Distance(transform.position, x.transform.position));
                    float minDist = distances.Min();
                    float maxDist = distances.Max();
                    float denominator = maxDist - minDist;
                    
                    foreach (PatrolPoint pp in pointList) {
                        // Same normalisation as PatrolPointPathsFound, but by straight-line
                        // distance from this action: distances 2, 6 and 10 give weights 38, 43 and
                        // 49, and a lone point gives NaN, then 0.5 and 43.
                        var distance = (Vector3.Distance(pp.transform.position, transform.position) - minDist) / denominator;
                        if (float.IsNaN(distance)) {
                            distance = 0.5f;
                        }
                        var point = pp.GetComponent<PerformStandardSearch>();
                        if (specialCount > 0) {
                            point.searchWeight = PerformStandardSearch.SearchThreshold;
                            specialCount--;
                        } else {
                            point.searchWeight = Mathf.FloorToInt(Mathf.Lerp(rangeLowerWeight, rangeUpperWeight, distance));
                        }
                    }

                } else {
                    // Only pointList gains the first patrol point here; no weight changes, so that
                    // point keeps what the shuffled loop gave it.
                    pointList.Add(patrol.points[0]);
                }

                StartCoroutine(WaitForRoomPatrolToFinish(aiPatrol));
            }
        }
    }

    /// <summary>
    /// Hands the room patrol to the agent and holds until it is finished: push, start from point 0
    /// going forward, poll at each frame end, then pop. Every path out, including a missing patrol,
    /// ends in CleanUp.
    /// </summary>
    private IEnumerator WaitForRoomPatrolToFinish(AIPatrol aiPatrol) {
        if (patrol) {
            if (adjacentRoomPatrol) {
                // Raised here and lowered in CleanUp, so adjacentRoomPatrols counts adjacent-room
                // checks still in progress.
                ++aiPatrol.adjacentRoomPatrols;
            }
            aiPatrol.PushPatrol(patrol);
            patrol.CalculatePatrol();

            // Wait until there is something to check.
            bool readyToPop = false;
            if (patrol.points.Count > 0) {
                // Starts the pushed patrol at its first point, going forward, and asks for a path
                // there at once.
                aiPatrol.data.followingInversePatrolDirection = false;
                aiPatrol.data.currentPatrolPointIndex = 0;
                aiPatrol.target = aiPatrol.CurrentPatrolPoint.transform.position;
                aiPatrol.Repath();
            } else {
                Debug.Log("Emptry room check patrol", this);
                // An empty patrol skips the wait loop and is popped straight away.
                readyToPop = true;
            }
            
            while (!readyToPop) {
                // Check that all points are done and started.
                // We count on this line never being called
                // while CheckRoom removes or adds to its list.
                yield return new WaitForEndOfFrame();

                // Each pass starts true and is cleared by any action not done, or any
                // PerformStandardSearch neither searched nor below VisitThreshold; the breaks stop
                // at the first such one, and a destroyed patrol leaves it true.
                readyToPop = true;

                if (patrol) {
                    foreach (PatrolPoint pp in patrol.points) {
                        foreach (var action in pp.actions) {
                            readyToPop &= action.isDone;
                            // GetComponent looks on the action's own GameObject, so every point
                            // needs a PerformStandardSearch, including a point whose action is a
                            // CheckRoomAction.
                            PerformStandardSearch pss = action.GetComponent<PerformStandardSearch>();
                            readyToPop &= (pss.isSearched || pss.searchWeight < PerformStandardSearch.VisitThreshold);
                            if (!readyToPop) {
                                break;
                            }
                        }
                        if (!readyToPop) {
                            break;
                        }
                    }
                }
            }

            aiPatrol.PopPatrol();
            aiPatrol.didWeResume = true;
        } else {
            Debug.Log("No room patrol made for " + roomToCheck.gameObject.name + "! Wtf?", roomToCheck.gameObject);
            // Debug.Break pauses the editor at this point so the missing patrol can be inspected.
            Debug.Break();
        }
        CleanUp(aiPatrol);
    }

    /// <summary>
    /// Ends a check: marks the action done, gives back the adjacent-room count if this run took
    /// one, and releases the room.
    /// </summary>
    private void CleanUp(AIPatrol aiPatrol) {
        running = false;
        isDone = true;
        // Also reached from the early exit in Execute, which clears adjacentRoomPatrol first.
        if (adjacentRoomPatrol) {
            --aiPatrol.adjacentRoomPatrols;
        }
        aiPatrol.roomsBeingChecked.Remove(roomToCheck);
        if (isTemporary) {
            // Unity defers Destroy to the end of the frame, so the lines after it still run on
            // this component.
            GameObject.Destroy(gameObject);
            if (patrol) {
                GameObject.Destroy(patrol.gameObject);
                patrol = null;
            }
        }
    }
}
