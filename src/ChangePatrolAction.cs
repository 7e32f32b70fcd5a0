/*
 * A patrol point action that moves the AI onto the patrol owning newPatrolPoint and sends it
 * toward that point in the chosen direction.
 */
using UnityEngine;

public class ChangePatrolAction : PatrolPointAction {
	
	public PatrolPoint newPatrolPoint;
	public bool forceDirection;
	public Patrol.Direction direction;

	public override void Execute(AIPatrol aiPatrol, PatrolPoint patrolPoint) {
		// The action is marked done first, so a missing point still ends it after the error is
		// logged.
		isDone = true;
		if (this.newPatrolPoint == null) {
			Debug.LogError("No patrol point assigned to ChangePatrolAction!");
			return;
		}
		aiPatrol.PushPatrol(this.newPatrolPoint.Parent, true);
		aiPatrol.data.followingInversePatrolDirection = direction == Patrol.Direction.Backwards;
		aiPatrol.data.currentPatrolPointIndex = newPatrolPoint.Index;
		aiPatrol.target = newPatrolPoint.transform.position;
		aiPatrol.Repath();
	}
}
