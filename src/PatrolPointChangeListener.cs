/*
 * Base for components that react when the agent's patrol point changes; Start registers with the
 * sibling monitor when registerOnStart is set, then calls NewStart for subclass setup.
 */
using UnityEngine;

[RequireComponent(typeof(PatrolPointChangeMonitor))]
public abstract class PatrolPointChangeListener : MonoBehaviour {
    public bool registerOnStart = true;
    

    public void Start() {
        if (registerOnStart) {
            GetComponent<PatrolPointChangeMonitor>().Register(this);
        }

        NewStart();
    }

    public abstract void NewStart();

    public abstract void PatrolPointChanged(PatrolPoint prev, PatrolPoint current);
}
