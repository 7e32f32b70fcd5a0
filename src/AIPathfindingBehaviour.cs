/*
 * Base for agents that move a CharacterController along waypoint paths from a Seeker. Start caches
 * components, builds the obstacle layer masks and then calls the subclass's NewStart. Repath asks
 * the Seeker for a path, and OnPathComplete stores it and starts WaitToRepath, which calls Repath
 * again, so a fresh path is requested about every repathRate seconds. Subclasses call
 * UpdateLowlevelPathfinding each frame to steer, and it calls ReachedEndOfPath once the target is
 * reached. The path and index are kept on AIPathHolder rather than in this class.
 */
using UnityEngine;
using Pathfinding;
using System.Collections;

/** Base class for agents that request paths from a Seeker and move the character along them.
 */
[RequireComponent (typeof(CharacterController))]
[RequireComponent (typeof(AIPathHolder))]
[RequireComponent (typeof(AISpeed))]
[RequireComponent (typeof(Seeker))]
public abstract class AIPathfindingBehaviour : MonoBehaviour {
	/** Determines how often it will search for new paths.
	 * If you have fast moving targets or AIs, you might want to set it to a lower value.
	 * The value is in seconds between path requests.
	 */
	public float repathRate = 0.1f;
	
	/// <summary>
	/// Radius within which the current waypoint counts as passed; the last waypoint uses this times
	/// targetReached.
	/// </summary>
	public float   pickNextWaypointDistance = 1;
	
	protected int obstaclesLayerMask;
	protected int obstaclesLayerMaskWithoutDoors;
	
	public float  targetReached = 0.2f;
	
	[HideInInspector]
	public Vector3 target;
	
	public float distanceToGoal = Mathf.Infinity;
	
	public bool drawGizmos = false;
	
	/** Cached Seeker component */
	protected Seeker seeker;
	
	/** Cached CharacterController */
	protected CharacterController controller;
	
	protected NavmeshController navmeshController;
	
	/** Cached Transform component */
	protected Transform tr;
	
	/** Time when the last path request was sent */
	protected float lastPathSearch = -9999;
	
	protected AIPathHolder _pathHolder;
	protected AISpeed aiSpeed;
	
	protected abstract void ReachedEndOfPath();
	protected abstract void NewStart();

	public float speed
	{
		get
		{
			if (!aiSpeed)
				aiSpeed = GetComponent<AISpeed>();
			
			if (aiSpeed)
				return aiSpeed.Speed;
			else
				return 0.95f;
		}
	}

	public float rotationSpeed
	{
		get
		{
			if (!aiSpeed)
				aiSpeed = GetComponent<AISpeed>();
			
			if (aiSpeed)
				return aiSpeed.RotationSpeed;
			else
				return 1f;
		}
	}

	protected AIPathHolder pathHolder {
		get {
			if (!_pathHolder) {
				_pathHolder = GetComponent<AIPathHolder>();
				if (!_pathHolder) {
					_pathHolder = gameObject.AddComponent<AIPathHolder>();
				}
			}
			return _pathHolder;
		}
	}

	protected int pathIndex {
		get {
			return pathHolder.pathIndex;
		}
		set {
			pathHolder.pathIndex = value;
		}
	}
	protected Vector3[] path {
		get {
			return pathHolder.path;
		}
		set {
			pathHolder.path = value;
		}
	}
		
	void Start() {
		tr = transform;
		seeker = GetComponent<Seeker>();
		controller = GetComponent<CharacterController>();
		aiSpeed = GetComponent<AISpeed>();

		// Bit i of the mask selects layer i; & 31 keeps the shift inside an int, so an unknown
		// name, which NameToLayer returns as -1, sets bit 31.
		obstaclesLayerMask |= 1 << (LayerMask.NameToLayer("Ground") & 31);
		obstaclesLayerMask |= 1 << (LayerMask.NameToLayer("Obstacles") & 31);
		obstaclesLayerMask |= 1 << (LayerMask.NameToLayer("Default") & 31);
		obstaclesLayerMask |= 1 << (LayerMask.NameToLayer("Visibility Target") & 31);

		// Copied before Doors is added, so the end-of-path capsule cast ignores doors.
		obstaclesLayerMaskWithoutDoors = obstaclesLayerMask;
		obstaclesLayerMask |= 1 << (LayerMask.NameToLayer("Doors") & 31);

		NewStart();
	}
	
	/** Called when a path has completed */
	protected void OnPathComplete (Path p){
		
		//Delay the next search by repathRate seconds
		StartCoroutine(WaitToRepath());
		
		// The repath timer is started before this check, so a failed path still leads to another
		// request.
		if (p.error) {
			return;
		}
		
		GetComponent<AIPathHolder>().path = p.vectorPath;
		path = p.vectorPath;
	
		//Find the closest waypoint segment along the path
		float minDist = Mathf.Infinity;
		int stuck = 0;
		// Picks the segment closest to the agent and aims at its end point, so a new path resumes
		// near the agent instead of at its start; with fewer than two points pathIndex is left as
		// it was.
		for (int i=0;i<path.Length-1;i++) {
			float dist = Mathfx.DistancePointSegmentStrict (path[i],path[i+1],tr.position);
			
			if (dist < minDist)
			{
				stuck = 0;
				minDist = dist;
				pathIndex = i+1;
			} else if (stuck > 6) {
				break;
			}
		}
	}
	
	protected IEnumerator WaitToRepath() {
		// Waits whatever remains of repathRate since the last request: with repathRate 0.1, a
		// request at 5.00 s and completion at 5.03 s waits 0.07 s. If the component is disabled by
		// then, it reschedules itself instead of requesting.
		float timeLeft = repathRate - (Time.time - lastPathSearch);

		yield return new WaitForSeconds(timeLeft);
	
		if (enabled) {
			Repath ();
		} else {
			StartCoroutine(WaitToRepath());
		}
	}
	
	public void Stop () {
		pathIndex = -1;
	}
	
	/** Requests a new path to the target, or retries later if there is no Seeker. */
	public virtual void Repath () {
		
		// The timestamp is set even without a Seeker, so the retry waits a full repathRate.
		lastPathSearch = Time.time;
		
		if (seeker == null) {
			StartCoroutine(WaitToRepath());
			return;
		}
		
		seeker.StartPath (transform.position, target, OnPathComplete);
	}
	
	protected void PathToTarget (Vector3 targetPoint) {
		
		lastPathSearch = Time.time;
		
		if (seeker == null) {
			return;
		}
		
		seeker.StartPath (transform.position, targetPoint, OnPathComplete);
	}
	
	/** Moves the character along the current path. */
	protected void UpdateLowlevelPathfinding() {
		// A missing path, or an index outside it such as the -1 set by Stop, leaves the agent
		// where it is.
		if (path == null || pathIndex >= path.Length || pathIndex < 0) {
			return;
		}
		
		// Waypoints are flattened to the agent's height, so only horizontal distance counts.
		Vector3 directionToNextPoint = path[pathIndex];
		directionToNextPoint.y = tr.position.y;
		
		//this is the loop that makes the character proceed to the next waypoint if close enough
		while ((directionToNextPoint-tr.position).sqrMagnitude < pickNextWaypointDistance * pickNextWaypointDistance) {
			pathIndex++;

			// Passing the last waypoint checks the real target instead: within
			// pickNextWaypointDistance*targetReached (1*0.2 = 0.2 units by default)
			// ReachedEndOfPath is called; otherwise the index steps back and steering continues
			// toward the last waypoint.
			if (pathIndex == path.Length) {
				Vector3 finalTarget = target;
				finalTarget.y = tr.position.y;
				float sqrDistanceToTarget = (finalTarget-tr.position).sqrMagnitude;
				distanceToGoal = Mathf.Sqrt(sqrDistanceToTarget);
				
				Vector3 capsuleBottom = tr.position;capsuleBottom.y = 0.1f;
				
				if(distanceToGoal < 1f)
				{
					Vector3 toTarget = finalTarget - tr.position;
					RaycastHit hit;
					// When the target is under 1 unit away but a non-Ground collider lies between,
					// the distance is set to -1 so the target counts as reached.
					if (Physics.CapsuleCast(capsuleBottom, capsuleBottom + controller.height * Vector3.up, controller.radius, toTarget, out hit, toTarget.magnitude, obstaclesLayerMaskWithoutDoors)) {
						if (hit.transform.gameObject.layer != LayerMask.NameToLayer("Ground")) {
							Debug.Log ("Impossible to get to goal point (hit " + hit.transform.gameObject.name + "), so will consider it good enough from here", hit.transform);
							Debug.DrawLine(tr.position, finalTarget, Color.green, 3);
							sqrDistanceToTarget = -1f;
						}
					}
				}
				
				if (sqrDistanceToTarget < pickNextWaypointDistance*targetReached*(pickNextWaypointDistance*targetReached)) {
					ReachedEndOfPath();
					return;
				}
				
				pathIndex--;
				break;
			}
			
			directionToNextPoint = path[pathIndex];
			directionToNextPoint.y = tr.position.y;
		}
		
		Vector3 rotationDirectionVector = directionToNextPoint-tr.position;
		
		// Turns by a fraction rotationSpeed*deltaTime toward the waypoint, then keeps only yaw.
		tr.rotation = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(rotationDirectionVector), rotationSpeed * Time.deltaTime);
		tr.eulerAngles = new Vector3(0, tr.eulerAngles.y, 0);
		
		Vector3 movement = transform.forward;
		
		movement *= speed;

		// Speed scales with how well the agent faces the waypoint: 60 degrees off gives cos 60 =
		// 0.5, which is half speed, and 90 degrees or more gives zero, so the agent turns in
		// place.
		movement *= Mathf.Clamp01(Vector3.Dot(rotationDirectionVector.normalized, tr.forward));
		
		controller.SimpleMove(movement);
	}
	
	public void OnDrawGizmos () {
		
		if (!drawGizmos) {
			return;
		}
		
		if (path == null || pathIndex >= path.Length || pathIndex < 0) {
			return;
		}

		Vector3 trueWaypointPosition = path[pathIndex];
		trueWaypointPosition.y = tr.position.y;

		Debug.DrawLine (transform.position, trueWaypointPosition, Color.blue);
		Vector3 p = trueWaypointPosition;
		float r = pickNextWaypointDistance;
		// The circle shows the passing radius, shrunk by targetReached on the last waypoint;
		// 0.1-radian steps draw 63 segments plus a closing line.
		if (pathIndex == path.Length -1) {
			r *= targetReached;
		}

		Vector3 prev = p + r * new Vector3 (1, 0, 0);
		for (float i = 0; i < Mathf.PI * 2; i += 0.1f) {
			Vector3 np = p + new Vector3 (Mathf.Cos (i) * r, 0, Mathf.Sin (i) * r);
			Debug.DrawLine (prev, np, Color.yellow);
			prev = np;
		}

		Debug.DrawLine (prev, p + r * new Vector3 (1, 0, 0), Color.yellow);
	}
}
