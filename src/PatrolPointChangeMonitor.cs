using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class monitors changes between one point to another in a patrol
/// and notifies all listeners when a change occurs.
/// 
/// It would very likely break if two monitors would be attached
/// to one AIPatrol component.
/// </summary>
public class PatrolPointChangeMonitor : MonoBehaviour {
    private PatrolPoint prev;
    private List<PatrolPointChangeListener> listeners = new List<PatrolPointChangeListener>();

    public void Register(PatrolPointChangeListener listener) {
        listeners.Add(listener);
    }

    public void Unregister(PatrolPointChangeListener listener) {
        // RemoveAll also clears duplicate registrations.
        listeners.RemoveAll(x => x == listener);
    }
	
    void Update () {
        PatrolPoint cur = GetComponent<AIPatrol>().CurrentPatrolPoint;
        // Listeners hear only real changes to a non-null point; prev may be null on the first
        // change.
        if (cur && prev != cur) {
            foreach (PatrolPointChangeListener listener in listeners) {
                if (listener && listener.enabled) { // Check editor errors - would sometimes produce MissingRefs.
                    listener.PatrolPointChanged(prev, cur);
                }
            }
        }
        // Updated even when cur is null, so leaving and coming back to a point counts as a change
        // again.
        prev = cur;
    }
}
