using UnityEngine;

/// <summary>
/// A class implementing this class's methods contains instructions as to what the AI agent shall do upon
/// arrival to this specific patrol point. 
/// </summary>
/// <remarks>
/// Remember that any action defined here is invoked whenever the agent reaches the specific patrol point.
/// To confine invocation (e.g. so that the agent does the action only one time), create class variable to
/// track state and set to ignore invocation if the state changes.
/// </remarks>
/// <example>
/// The following code makes the agent wait for 2 seconds, every time it passes the point.
/// <code>
/// using UnityEngine;
/// using System.Collections;
/// 
/// public class TestAction: PatrolPointAction {
///     public override void Execute(AIPatrol aiPatrol, PatrolPoint patrolPoint) {
///         StartCoroutine(DoStuff(aiPatrol));
///     }
///     
///     private IEnumerator DoStuff(AIPatrol aiPatrol) {
///         aiPatrol.enabled = false;
///         yield return new WaitForSeconds(2.0f);
///         aiPatrol.enabled = true;
///     }
/// }
/// </code>
/// </example>
public abstract class PatrolPointAction : MonoBehaviour {

    /// <summary>
    /// Marks the action as done, or in progress. Needed for some actions that execute in parallel. 
    /// </summary>
    public bool isDone = false;

    /// <summary>
    /// Called each time the agent reaches the point; an action that runs over several frames sets
    /// isDone to false and back to true when finished, since patrol logic waits on it.
    /// </summary>
    public abstract void Execute(AIPatrol aiPatrol, PatrolPoint patrolPoint);
    /// <summary>
    /// Not read anywhere in the code shown.
    /// </summary>
    public float probability = 1.0f;
}
