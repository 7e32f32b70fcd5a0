/*
 * Marks one stop on a Patrol and holds the actions run there. It finds that Patrol on its parent
 * transform and caches it for Parent, Index and its own removal when destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AutoSelectParent))]
[ExecuteInEditMode]
public class PatrolPoint : MonoBehaviour {
    public bool mandatory;
    public bool startingPoint;
    private Patrol patrol;

    [HideInInspector]
    public bool highlightInEditor = false;
    
    public List<PatrolPointAction> actions = new List<PatrolPointAction>(); 

    public Patrol Parent {
        get
        {
            if (!patrol && gameObject.transform.parent != null)
            {
                patrol = gameObject.transform.parent.GetComponent<Patrol>();
            }
            return patrol;
        }
    }

    public int Index {
        get {
            if (!patrol && gameObject.transform.parent != null) {
                patrol = gameObject.transform.parent.GetComponent<Patrol>();
            }
            // Index is -1 when this point is not in the patrol's points list.
            return patrol.points.IndexOf(this);
        }
    }

	// Use this for initialization
	public void Start () {
	    if (!patrol) {
	        patrol = gameObject.transform.parent.GetComponent<Patrol>();
	    }
	}

    void OnDrawGizmos() {
        SetGizmosColor();
        // Unselected points are drawn 80% of the way toward white; selected ones are drawn in full
        // colour.
        Gizmos.color = Color.Lerp(Gizmos.color, Color.white, 0.8f);
        Gizmos.DrawSphere(transform.position, 0.2f);
    }

    void OnDrawGizmosSelected() {
        SetGizmosColor();
        Gizmos.DrawSphere(transform.position, 0.2f);
    }

    private void SetGizmosColor() {
        if(highlightInEditor) {
            Gizmos.color = Color.blue;
        } else if (mandatory) {
            Gizmos.color = Color.red;
        } else {
            Gizmos.color = Color.green;
        }
    }

    /// <summary>
    /// Only a point that has cached its patrol removes itself from it.
    /// </summary>
    void OnDestroy() {
        if (patrol)
        {
            patrol.RemovePoint(this); 
        }
    }
}
