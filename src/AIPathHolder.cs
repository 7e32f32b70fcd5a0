/*
 * Stores the shared path and waypoint index for path-following behaviours.
 */
using UnityEngine;

public class AIPathHolder : MonoBehaviour {
	public int pathIndex;
	public Vector3[] path;
}
