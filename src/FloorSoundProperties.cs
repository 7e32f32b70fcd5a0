using UnityEngine;

/// <summary>
/// Simple script that carries information on a gameobject's
/// floor type.
/// </summary>
public class FloorSoundProperties : MonoBehaviour {
    /// <summary>
    /// Read by EmitSoundsOnHitFloor to scale hearing range.
    /// </summary>
    public GlobalAIHearingParams.FloorType floorType;
}
