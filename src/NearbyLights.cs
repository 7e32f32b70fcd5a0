/*
 * Tracks nearby lights from colliders entering and leaving this object's trigger. A second set
 * holds the colliders tagged Blinding Light.
 */
using UnityEngine;
using System.Collections.Generic;


public class NearbyLights : MonoBehaviour {

    /// <summary>
    /// HashSets store each light once, so repeated enters add no duplicates and one exit removes
    /// the light.
    /// </summary>
    private HashSet<Light> nearbyLights = new HashSet<Light>();
    private HashSet<Light> nearbyBrightLights = new HashSet<Light>();

    /// <summary>
    /// Returns the live set, so callers see every later enter and exit.
    /// </summary>
    public HashSet<Light> AllLights
    {
        get
        {
            return nearbyLights;
        }
    }

    public HashSet<Light> BrightLights
    {
        get
        {
            return nearbyBrightLights;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.light)
        {
            nearbyLights.Add(other.light);
        }

        if(other.CompareTag("Blinding Light"))
        {
            nearbyBrightLights.Add(other.light);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.light)
        {
            nearbyLights.Remove(other.light);
        }

        if (other.CompareTag("Blinding Light"))
        {
            nearbyBrightLights.Remove(other.light);
        }
    }
}
