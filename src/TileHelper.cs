/*
 * Finds which tagged tile object lies under a world position. TraceUp casts a ray down onto the
 * Ground layer and passes the hit to FindTagFromTransform, which climbs through the parents until
 * one carries the tag.
 */
using UnityEngine;

public class TileHelper
{
    public static Transform FindTagFromTransform (string targetTag, Transform node)
    {
        // Returns the node itself when it already has the tag, or null once the climb passes the
        // root.
        for (; node != null && !node.CompareTag (targetTag); node = node.parent) {}
        return node;
    }

    public static Transform TraceUp (string targetTag, Vector3 position)
    {
        var hit  = new RaycastHit ();
        var mask = 1 << LayerMask.NameToLayer ("Ground");
        
        if (Physics.Raycast (position, Vector3.down, out hit, Mathf.Infinity, mask)) {
            var tile = FindTagFromTransform(targetTag, hit.transform);
            if (tile != null) {
                return tile;
            }
            
            // During play, a failed lookup leaves a named marker at the position holding the
            // current stack trace, placed under an Indicators object that is created if needed.
            if (Application.isPlaying) {
                var beacon = new GameObject (targetTag + " not found here");
                beacon.transform.position = position;
                beacon.AddComponent<Beacon> ().stackTrace = StackTraceUtility.ExtractStackTrace ();

                var indicators = GameObject.Find ("Indicators");
                if (!indicators) {
                    indicators = new GameObject ("Indicators");
                }

                beacon.transform.parent = indicators.transform;
            }

            Debug.LogWarning ("Cannot find " + targetTag + " from " + position + "!");
        } else {
            Debug.LogWarning ("Position " + position + " is not above a ground mesh!");
        }
        
        return null;
    }
}
