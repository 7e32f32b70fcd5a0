/*
 * Provides a line-of-sight test and a distance falloff used to judge how lit a point is.
 */
using System;
using UnityEngine;

public class LightUtils {
    
    //Values of the fit for the standard switch
    //http://www.wolframalpha.com/input/?i=0.85x%2B0.15%3D1%2F(1%2B1%2F25x%5E2)*
    private const float cutoff = 0.15f;
    private const float k = 1f;

    public static bool CastVisibilityRay(Collider target, Vector3 playerPosition, Vector3 lightPosition, float range)
    {
        Vector3 directionToPlayer = playerPosition - lightPosition;
        //Distance check
        if (directionToPlayer.magnitude > range)
        {
            return false;
        }

        //Raycast check
        Ray r = new Ray(lightPosition, directionToPlayer.normalized);

        // The ray stops at the first collider on either the Obstacles or the Visibility Target
        // layer.
        int layerMask = 1 << LayerMask.NameToLayer("Obstacles"); 
        layerMask |= 1 << LayerMask.NameToLayer("Visibility Target"); 

        RaycastHit hit;
        bool hasHit = Physics.Raycast(r, out hit, range, layerMask);

        // Only a first hit on the target itself counts; anything in front of it blocks the ray.
        return hasHit && hit.collider.Equals(target);
    }

    private static float ComputeQuadricFactor(float lightRadius, float cutoff, float constantFactor)
    {
        // With cutoff 0.15 and factor 1 this is 5.667 / radius², so the raw falloff equals cutoff
        // exactly at the radius.
        return (1/cutoff - constantFactor)/(lightRadius*lightRadius);
    }

    public static float ComputeLightAttenuation(float d, float lightRadius)
    {
         
        float quadricFactor = ComputeQuadricFactor(lightRadius, cutoff, k);
        // The result is rescaled to 1 at the light and 0 at the radius. At d = r the raw
        // 1/(1+5.667) is 0.15, and 0.15 minus 0.15 is 0; beyond the radius the value goes negative
        // and is clamped to 0.
        float value = (1f/(1f+quadricFactor*d*d) - cutoff)/(1f-cutoff); 

        return Mathf.Max(0, value);
    }
}
