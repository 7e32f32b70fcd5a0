/*
 * Periodically looks a short way ahead along the agent's current path and, if the first thing a
 * ray from the eyes hits within that range is tagged Door, calls that door's
 * DoorHandle.OnWardenInteract. OnEnable starts a coroutine that runs OpenDoorsBlockingPath every
 * checkInterval seconds while the component stays enabled. Start takes the eyes transform from
 * WardenVision and builds the raycast layer mask. Each check reads the path and index from
 * AIPathHolder and draws a debug line whose color shows the outcome.
 */
using UnityEngine;
using System.Collections;

public class AutonomousDoorInteracter : MonoBehaviour {

    private int layerMask;

    public float checkInterval = 0.2f;
    public float DoorInteractionDistance = 1.5f;

    private Transform eyes;

    private void OnEnable()
    {
        StartCoroutine(CheckForBlockingDoors());
    }
    private void Start()
    {
        eyes = GetComponent<WardenVision>().eyes;
        // Each named layer adds its bit to the mask, and the ray ignores every other layer.
        layerMask |= 1 << LayerMask.NameToLayer("Ground");
        layerMask |= 1 << LayerMask.NameToLayer("Obstacles");
        layerMask |= 1 << LayerMask.NameToLayer("Warden Door Observation");
    }

    IEnumerator CheckForBlockingDoors()
    {
        // The first check waits until the end of the frame, and OpenDoorsBlockingPath does nothing
        // while eyes is still null.
        yield return new WaitForEndOfFrame();
        while (enabled)
        {
            OpenDoorsBlockingPath();
            yield return new WaitForSeconds(checkInterval);
        }
    }

    private void OpenDoorsBlockingPath()
    {
        AIPathHolder agent = GetComponent<AIPathHolder>();
        if (eyes != null && agent != null && agent.path != null 
            && agent.pathIndex >= 0 && agent.path.Length >0)
        {
            // Walks forward from the current path index, with each point flattened to eye height,
            // until a point lies about DoorInteractionDistance or more away or the path ends. dist
            // is capped at DoorInteractionDistance. With a distance of 1.5, points 0.8, 1.2 and
            // 2.0 away give dist values of 0.81, 1.21 and then 1.5, so the ray aims at the third
            // point with length 1.5.
            int i = agent.pathIndex;
            float dist = 0;
            Vector3 pathPoint;
            Vector3 dirToPathPoint;
            do 
            {
                // Break when we reached the end
                if (i >= agent.path.Length)
                    return;

                pathPoint = agent.path[i];
                pathPoint.y = eyes.position.y;
                dirToPathPoint = pathPoint - eyes.position;
                float remDist = Mathf.Min(DoorInteractionDistance, dirToPathPoint.magnitude + 0.01f);
                // Activate doors along the path (up to a limit)
                if (remDist <= DoorInteractionDistance)
                    dist = remDist;
                else
                    break;
                i++;
                if (i >= agent.path.Length)
                    break;
            } while (dist < DoorInteractionDistance);

            RaycastHit closestBlock;
            Color debugColor;
            // The door check runs only when the chosen path point lies ahead of the facing
            // direction.
            bool isInFront = Vector3.Dot(transform.forward, dirToPathPoint) > 0;
            // Only do something if we want to find a door opening in front of us.
            if (isInFront)
            {
                bool closestBlockIsDoor = Physics.Raycast(eyes.position, dirToPathPoint, out closestBlock, dist, layerMask)
                    && closestBlock.transform.gameObject.CompareTag("Door");
                if (closestBlockIsDoor)
                { // If our closest block is a door, open it
                    // The DoorHandle is looked up among the children of the hit object's parent,
                    // not on the hit object itself.
                    DoorHandle door = closestBlock.transform.parent.GetComponentInChildren<DoorHandle>();
                    door.OnWardenInteract(gameObject);
                    debugColor = Color.green;
                }
                else
                { // Found anything else.  Probably a wall.
                    debugColor = Color.cyan;
                }
            }
            else
            { // can't see door we're trying to open.  probably already on other side.
                debugColor = Color.gray;
            }
            Debug.DrawLine(eyes.position, Vector3.MoveTowards(eyes.position, pathPoint, dist), debugColor, checkInterval);
        }    
    }
}
