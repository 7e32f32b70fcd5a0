using System.Collections;
using UnityEngine;


/// <summary>
/// This action can be used to make the warden wait at a certain point for time amount.
/// </summary>
public class WaitAction : PatrolPointAction{
    public float time = 1.0f;

    /// <summary>
    /// Stops the guard for time seconds, then finishes; it waits again on every visit.
    /// </summary>
    public override void Execute(AIPatrol aiPatrol, PatrolPoint patrolPoint) {
        isDone = false;
        StartCoroutine(StopForTime(aiPatrol));
    }

    private IEnumerator StopForTime(AIPatrol aiPatrol) {
        aiPatrol.enabled = false;
        yield return new WaitForSeconds(time);
        aiPatrol.enabled = true;
        isDone = true;
    }
}
