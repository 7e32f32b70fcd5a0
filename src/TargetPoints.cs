/*
 * Holds an inspector-assigned array of transforms used as target points.
 */
using UnityEngine;

public class TargetPoints : MonoBehaviour {

    public Transform[] targetpoints;
}
