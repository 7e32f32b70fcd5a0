/*
 * Measures how lit the player is. Once per frame a coroutine adds up the falloff of each nearby
 * light that has an unblocked ray to the Visibility Target collider, stores the sum in
 * visibilityFactor and can show it in a debug label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerVisibility : MonoBehaviour {

    public float visibilityFactor;

    public bool ShowDebug;

    private Collider visibilityTarget;
    private NearbyLights nearbyLights;

	// Use this for initialization
	void Start () 
    {
        visibilityTarget = GameObject.Find("Visibility Target").collider;
        
        nearbyLights = FindObjectOfType(typeof(NearbyLights)) as NearbyLights;
	}


    void OnEnable()
    {
        // OnEnable runs before Start, so CastRays waits until Start has found NearbyLights.
        StartCoroutine(CastRays());
    }

    void OnGUI()
    {
        if (ShowDebug)
        {
            GUI.Label(new Rect(10,10,200,20), nearbyLights.AllLights.Count + " lights: Visibility = " +  visibilityFactor);
        }
    }

    private IEnumerator CastRays() 
    {
        while (!nearbyLights)
        {
            yield return null;
        }

        while (enabled)
        {
            float sum = 0;
            foreach(Light l in nearbyLights.AllLights)
            {
                bool result = LightUtils.CastVisibilityRay(visibilityTarget, visibilityTarget.transform.position, l.transform.position, l.range);

                Debug.DrawLine(l.transform.position, visibilityTarget.transform.position, result ? Color.red : Color.black);

                if (!result)
                {
                    continue;
                }

                //If we have a hit we add attenuation according to distance
                float distance = (transform.position - l.transform.position).magnitude;
                // This distance is measured from this object, while the ray test used the target's
                // position. Each light adds between 0 and 1, so the sum can exceed 1: two lights
                // at half their range add about 0.31 each, 0.62 in all.
                sum += LightUtils.ComputeLightAttenuation(distance, l.range);
                
            }

            visibilityFactor = sum;
            yield return null;
        }
    }
}
