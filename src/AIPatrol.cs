using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Walks the warden from point to point along a Patrol and runs each point's actions on arrival.
/// Patrols are kept on a stack: a room check pushes its patrol on top of the one being walked and
/// pops it when the room is done, and the warden then goes on with the patrol below from where he
/// left it.
/// </summary>
public class AIPatrol : AIPathfindingBehaviour {

	/// <summary>
	/// The warden's place in one patrol of the stack.
	/// </summary>
	[System.Serializable]
	public class PatrolData {
		public Patrol patrol;
		/// <summary>
		/// Index in patrol.points of the point being walked to, or of the point whose actions are
		/// running.
		/// </summary>
		public int currentPatrolPointIndex;
		/// <summary>
		/// When true the points are walked from the last toward the first.
		/// </summary>
		public bool followingInversePatrolDirection;

		/// <summary>
		/// True from the arrival at a point until every action there reports isDone.
		/// </summary>
		internal bool waitingForActions;
		/// <summary>
		/// The point whose actions are awaited; kept apart from the index, since an action may
		/// reorder the patrol (PerformStandardSearch recalculates room patrols).
		/// </summary>
		internal PatrolPoint visitedPoint;
		/// <summary>
		/// Pushed on top of another patrol, as room checks are, rather than replacing it.
		/// </summary>
		internal bool pushedOnTop;
		/// <summary>
		/// Made by PushRoomPatrol: popped and destroyed here once its point is gone.
		/// </summary>
		internal bool temporary;
	}

	/// <summary>
	/// The patrol walked from the start. When none is set, the normal patrol with a point closest
	/// to the warden is used.
	/// </summary>
	public Patrol startingPatrol;

	/// <summary>
	/// The patrol being walked, the top of the stack.
	/// </summary>
	public PatrolData data;

	/// <summary>
	/// The patrols below data, the one to go back to on top.
	/// </summary>
	private Stack<PatrolData> suspendedPatrols = new Stack<PatrolData>();

	/// <summary>
	/// Rooms that a CheckRoomAction (or the OpenDoorInspector) is dealing with, so that no second
	/// check of them starts meanwhile. A list, so a room added by both stays in it until both have
	/// removed it.
	/// </summary>
	[HideInInspector]
	public List<Room> roomsBeingChecked = new List<Room>();

	/// <summary>
	/// Adjacent-room checks going on, counted up and down by CheckRoomAction.
	/// </summary>
	[HideInInspector]
	public int adjacentRoomPatrols = 0;

	/// <summary>
	/// Set after a patrol was popped; the next Update drops the path made for the popped patrol so
	/// the warden heads for the current point of the patrol he returned to.
	/// </summary>
	[HideInInspector]
	public bool didWeResume = false;

	/// <summary>
	/// Set by PausePatrolling: the component then stays disabled, even when an action that had
	/// switched it off for a while switches it back on, until ResumePatrolling.
	/// </summary>
	private bool paused = false;

	/// <summary>
	/// Time of the last OnEnable, from which a stopped repath loop is noticed.
	/// </summary>
	private float enabledAt = 0f;

	/// <summary>
	/// The point of the current patrol being walked to or stood at; null without a patrol or with
	/// the index outside its points.
	/// </summary>
	public PatrolPoint CurrentPatrolPoint {
		get {
			if (data == null || !data.patrol) {
				return null;
			}
			List<PatrolPoint> points = data.patrol.points;
			int index = data.currentPatrolPointIndex;
			if (index < 0 || index >= points.Count) {
				return null;
			}
			return points[index];
		}
	}

	protected override void NewStart() {
		if (data == null || !data.patrol) {
			Patrol patrol = startingPatrol;
			if (!patrol) {
				patrol = FindClosestNormalPatrol();
			}

			if (patrol) {
				data = NewPatrolData(patrol);
			} else {
				Debug.LogWarning("No patrol for " + name + " to walk", this);
			}
		}

		SetTargetToCurrentPatrolPoint();

		// Starts the repath loop that keeps the path toward target up to date from here on.
		Repath();
	}

	/// <summary>
	/// Actions switch the patrol off while they play (WaitAction, PerformStandardSearch) and on
	/// again when they end; while patrolling is paused it is kept off.
	/// </summary>
	void OnEnable() {
		if (paused) {
			enabled = false;
			return;
		}
		enabledAt = Time.time;
	}

	void Update() {
		if (paused) {
			return;
		}

		PopFinishedTemporaryPatrols();

		PatrolData current = data;
		if (current == null || !current.patrol) {
			return;
		}

		if (didWeResume) {
			didWeResume = false;
			if (!current.waitingForActions) {
				DropPath();
			}
		}

		if (current.waitingForActions) {
			if (!ActionsDone(current.visitedPoint)) {
				return;
			}
			current.waitingForActions = false;
			current.visitedPoint = null;
			AdvanceToNextPatrolPoint(current);
			return;
		}

		PatrolPoint point = CurrentPatrolPoint;
		if (!point) {
			return;
		}

		// Follows the point itself, in case it is moved.
		target = point.transform.position;

		// The repath loop asks again within repathRate of being enabled; should it have stopped
		// (coroutines end when the warden is deactivated), a new one is started.
		if (Time.time - Mathf.Max(lastPathSearch, enabledAt) > repathRate + 1f) {
			Repath();
		}

		// Standing at the point already, there may be no path to walk to it.
		if (!HasPathToFollow() && WithinReach(target)) {
			ArriveAtCurrentPatrolPoint();
			return;
		}

		UpdateLowlevelPathfinding();
	}

	protected override void ReachedEndOfPath() {
		if (data != null && !data.waitingForActions) {
			ArriveAtCurrentPatrolPoint();
		}
	}

	/// <summary>
	/// Makes patrol the one walked. Without replaceCurrent the current patrol is kept below it and
	/// comes back with PopPatrol; with replaceCurrent it is dropped, as a change of route does. The
	/// patrol is joined, forwards, at its starting point or else at its point closest to the
	/// warden; callers may set data's index and direction afterwards.
	/// </summary>
	public void PushPatrol(Patrol patrol, bool replaceCurrent = false) {
		if (!patrol) {
			Debug.LogWarning("No patrol given to push", this);
			return;
		}

		PatrolData newData = NewPatrolData(patrol);

		if (replaceCurrent) {
			if (data != null) {
				newData.pushedOnTop = data.pushedOnTop;
				DiscardTemporaryPatrol(data);
			}
		} else if (data != null) {
			newData.pushedOnTop = true;
			suspendedPatrols.Push(data);
		}

		data = newData;
		SetTargetToCurrentPatrolPoint();
		DropPath();
	}

	/// <summary>
	/// Goes back to the patrol below the current one, at the index and in the direction it had,
	/// still waiting on the actions of its point if it was. The bottom patrol is never popped.
	/// </summary>
	public void PopPatrol() {
		if (suspendedPatrols.Count == 0) {
			Debug.LogWarning("No patrol to go back to; " + name + " keeps the current one", this);
			return;
		}

		PatrolData popped = data;
		data = suspendedPatrols.Pop();
		DiscardTemporaryPatrol(popped);

		if (!data.waitingForActions) {
			SetTargetToCurrentPatrolPoint();
		}
	}

	/// <summary>
	/// Pushes a one-point patrol to position whose point checks the room there with a temporary
	/// CheckRoomAction. That action removes the point when the check is done, and the patrol is
	/// then popped and destroyed here.
	/// </summary>
	public void PushRoomPatrol(Vector3 position) {
		Room room = Room.FindCurrentRoom(position);
		if (!room) {
			Debug.LogWarning("No room to check at " + position, this);
			return;
		}

		GameObject patrolObject = new GameObject(room.gameObject.name + " RP");
		GameObject patrols = GameObject.Find("Patrols");
		if (patrols) {
			patrolObject.transform.parent = patrols.transform;
		}

		Vector3 pointPosition = position;
		pointPosition.y = 0.2f;
		patrolObject.transform.position = pointPosition;

		Patrol patrol = patrolObject.AddComponent<Patrol>();
		patrol.PatrolType = Patrol._patrolType.room;

		GameObject pointObject = new GameObject(patrolObject.name + ".P1");
		pointObject.transform.parent = patrolObject.transform;
		pointObject.transform.position = pointPosition;

		PatrolPoint point = pointObject.AddComponent<PatrolPoint>();
		CheckRoomAction checkRoomAction = pointObject.AddComponent<CheckRoomAction>();
		checkRoomAction.roomToCheck = room;
		checkRoomAction.isTemporary = true;
		point.actions.Add(checkRoomAction);
		patrol.points.Add(point);

		PushPatrol(patrol);
		data.temporary = true;
	}

	/// <summary>
	/// Abandons the room checks on the stack. Each room patrol pushed on top is emptied: the
	/// CheckRoomAction waiting on it then finds it finished, pops it and cleans up, and a patrol
	/// made by PushRoomPatrol is popped here once its check has ended.
	/// </summary>
	public void CleanupRoomPatrols() {
		AbandonRoomPatrol(data);
		foreach (PatrolData suspended in suspendedPatrols) {
			AbandonRoomPatrol(suspended);
		}
	}

	/// <summary>
	/// Stops the warden on his patrol, keeping where he is in it.
	/// </summary>
	public void PausePatrolling() {
		paused = true;
		enabled = false;
	}

	/// <summary>
	/// Goes on with the patrol: toward its current point from wherever the warden is now, or on
	/// waiting for the actions of the point he was at.
	/// </summary>
	public void ResumePatrolling() {
		paused = false;
		enabled = true;

		PopFinishedTemporaryPatrols();

		if (data != null && !data.waitingForActions) {
			SetTargetToCurrentPatrolPoint();
		}
		// The path there was made by another mover.
		DropPath();
	}

	private PatrolData NewPatrolData(Patrol patrol) {
		PatrolData newData = new PatrolData();
		newData.patrol = patrol;
		newData.currentPatrolPointIndex = IndexToJoinAt(patrol);
		newData.followingInversePatrolDirection = false;
		return newData;
	}

	/// <summary>
	/// The point flagged startingPoint, or else the point closest to the warden; 0 for a patrol
	/// without points.
	/// </summary>
	private int IndexToJoinAt(Patrol patrol) {
		for (int i = 0; i < patrol.points.Count; i++) {
			if (patrol.points[i] && patrol.points[i].startingPoint) {
				return i;
			}
		}
		return Mathf.Max(0, patrol.IndexOfPatrolPointClosestTo(transform.position));
	}

	private Patrol FindClosestNormalPatrol() {
		Patrol closest = null;
		float closestDistance = Mathf.Infinity;
		foreach (Patrol patrol in FindObjectsOfType(typeof(Patrol))) {
			if (patrol.PatrolType != Patrol._patrolType.normal) {
				continue;
			}
			int index = patrol.IndexOfPatrolPointClosestTo(transform.position);
			if (index < 0) {
				continue;
			}
			float distance = Vector3.Distance(patrol.points[index].transform.position, transform.position);
			if (distance < closestDistance) {
				closestDistance = distance;
				closest = patrol;
			}
		}
		return closest;
	}

	/// <summary>
	/// Starts every action of the current point, in list order, and marks the point as waited on;
	/// Update moves on once all of them report isDone. They are started together: on an
	/// adjacent-room point the CheckRoomAction after the search runs beside it and removes the
	/// point when its check is done.
	/// </summary>
	private void ArriveAtCurrentPatrolPoint() {
		PatrolData arrivedData = data;
		PatrolPoint point = CurrentPatrolPoint;
		if (!point) {
			return;
		}

		// Set first: an action may push a patrol on top of this one, or replace it.
		arrivedData.waitingForActions = true;
		arrivedData.visitedPoint = point;

		foreach (PatrolPointAction action in point.actions.ToArray()) {
			if (action) {
				action.Execute(this, point);
			}
		}
	}

	private static bool ActionsDone(PatrolPoint point) {
		if (!point) {
			return true;
		}
		foreach (PatrolPointAction action in point.actions) {
			if (action && !action.isDone) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Steps one point forwards, or backwards when followingInversePatrolDirection. Past either end
	/// a repeating patrol wraps around to the other end; one that does not repeat turns and walks
	/// back.
	/// </summary>
	private void AdvanceToNextPatrolPoint(PatrolData patrolData) {
		if (!patrolData.patrol) {
			return;
		}
		int count = patrolData.patrol.points.Count;
		if (count == 0) {
			return;
		}

		int next = patrolData.currentPatrolPointIndex + (patrolData.followingInversePatrolDirection ? -1 : 1);
		if (next < 0 || next >= count) {
			if (patrolData.patrol.repeat) {
				next = ((next % count) + count) % count;
			} else {
				patrolData.followingInversePatrolDirection = !patrolData.followingInversePatrolDirection;
				next = Mathf.Clamp(patrolData.currentPatrolPointIndex + (patrolData.followingInversePatrolDirection ? -1 : 1), 0, count - 1);
			}
		}
		patrolData.currentPatrolPointIndex = next;

		if (patrolData == data) {
			SetTargetToCurrentPatrolPoint();
		}
	}

	private void SetTargetToCurrentPatrolPoint() {
		PatrolPoint point = CurrentPatrolPoint;
		if (point) {
			target = point.transform.position;
		}
	}

	/// <summary>
	/// Leaves the warden standing until the repath loop brings a path to the new target. The path
	/// is shared with the other movers, so it is only dropped while this one moves the warden.
	/// </summary>
	private void DropPath() {
		if (enabled && !paused) {
			path = null;
			pathIndex = -1;
		}
	}

	private bool HasPathToFollow() {
		return path != null && pathIndex >= 0 && pathIndex < path.Length;
	}

	/// <summary>
	/// The same reach as at the end of a path: pickNextWaypointDistance * targetReached, on the
	/// flat.
	/// </summary>
	private bool WithinReach(Vector3 position) {
		position.y = transform.position.y;
		float reach = pickNextWaypointDistance * targetReached;
		return (position - transform.position).sqrMagnitude < reach * reach;
	}

	/// <summary>
	/// Pops patrols made by PushRoomPatrol from the top once their point is gone and no check in
	/// them is running.
	/// </summary>
	private void PopFinishedTemporaryPatrols() {
		while (data != null && data.temporary && suspendedPatrols.Count > 0
		       && (!data.patrol || (!HasLivePoint(data.patrol) && !RoomCheckRunningIn(data.patrol)))) {
			PopPatrol();
			didWeResume = true;
		}
	}

	private static bool HasLivePoint(Patrol patrol) {
		foreach (PatrolPoint point in patrol.points) {
			if (point) {
				return true;
			}
		}
		return false;
	}

	private static bool RoomCheckRunningIn(Patrol patrol) {
		foreach (CheckRoomAction checkRoomAction in patrol.GetComponentsInChildren<CheckRoomAction>()) {
			if (checkRoomAction.running) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Destroys a patrol made by PushRoomPatrol, unless its check still runs: that check then
	/// removes its point itself when it ends.
	/// </summary>
	private static void DiscardTemporaryPatrol(PatrolData patrolData) {
		if (patrolData == null || !patrolData.temporary || !patrolData.patrol) {
			return;
		}
		if (!RoomCheckRunningIn(patrolData.patrol)) {
			Destroy(patrolData.patrol.gameObject);
		}
	}

	private static void AbandonRoomPatrol(PatrolData patrolData) {
		if (patrolData == null || !patrolData.pushedOnTop || !patrolData.patrol
		    || patrolData.patrol.PatrolType != Patrol._patrolType.room) {
			return;
		}
		patrolData.patrol.points.Clear();
		patrolData.patrol.unusedPoints.Clear();
	}
}
