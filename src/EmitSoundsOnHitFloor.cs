/*
 * Makes the object noisy when it lands: a right click lifts it three units so it drops again, and
 * hitting a Ground-layer object emits a sound to wardens, its range baseRange adjusted for that
 * floor's type.
 */
using System;
using UnityEngine;

public class EmitSoundsOnHitFloor : MonoBehaviour {
    public float baseRange = 2.0f;
    

	// Update is called once per frame
	void Update () {
        if(Input.GetMouseButtonDown(1)) {
            transform.position += Vector3.up * 3.0f;
        }
	}

    void OnCollisionEnter(Collision info) {
        if (info.gameObject.layer == LayerMask.NameToLayer("Ground")) {
            FloorSoundProperties floorProp = info.gameObject.GetComponent<FloorSoundProperties>();
            if(floorProp) {
                float range = GlobalAIHearingParams.Instance.ApplyFloorModifier(baseRange, floorProp.floorType);
                GlobalAIHearingParams.Instance.EmitSoundToWardens(transform.position, range);
            } else {
                Debug.LogError("Object in Ground layer does not have a FloorSoundProperties script!");
            }
        }
    }
}
