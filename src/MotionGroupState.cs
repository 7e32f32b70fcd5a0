using UnityEngine;

// Represents one node in the motion graph
// Allows you to very easily define new motionGroupState classes

// Index refers to the weight of which the current animation dominates

public class MotionGroupState {
    /// <summary>
    /// This is a plain field container. Nothing here checks that the arrays match in length or that
    /// primaryMotionIndex is in range, and the arrays stay null until assigned.
    /// </summary>
    public AnimationState controller;
    public float weight; // group blending depends on the underlying animations weights. Currently no "cool" effect occurs by taking advantage of the lack of normalized weight integrity
    public AnimationState[] motionStates; // Use subnode animations
    public float[] relativeWeights; // Normalized weights
    public float[] relativeWeightsBlended; // Actually perform weight blending.
    public int primaryMotionIndex; // Main motion is dominated by this motion
}
