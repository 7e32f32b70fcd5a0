/*
 * Abstract base for solvers that pose a bone chain toward a target point.
 */
using UnityEngine;

public abstract class IKSolver {
    public abstract void Solve(
        Transform[] bones, 
        Vector3 target
        );

    /// <summary>
    /// Distance tolerance; IKSimple overwrites it with 0.1% of the chain length.
    /// </summary>
    public float positionAccuracy = 0.001f;
}
