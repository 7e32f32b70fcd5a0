using UnityEngine;

/// <summary>
/// This action can be used to make the warden reverse its patrol direction.
/// As an example if the warden has arrived to E but was intending to go
/// to N, it will return towards N (and further towards A).
/// </summary>

public class ReverseDirectionAction : PatrolPointAction {

    /// <summary>
    /// Flips the walking direction at once and finishes in the same call.
    /// </summary>
    public override void Execute(AIPatrol aiPatrol, PatrolPoint patrolPoint) {
        aiPatrol.data.followingInversePatrolDirection = !aiPatrol.data.followingInversePatrolDirection;
        isDone = true;
    }
}
