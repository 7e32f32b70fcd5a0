/*
 * Marks a spawn location. FindSpawnPointFrom traces down to the Zone-tagged object under a
 * position and returns its child named Spawn Point, or null.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public bool useThisInSpecialCase;

    public static Transform FindSpawnPointFrom (Vector3 position)
    {
        var tile = TileHelper.TraceUp ("Zone", position);
        
        if (tile != null) {
            return tile.FindChild ("Spawn Point");
        }
        
        return null;
    }

    private void OnDrawGizmos ()
    {
        Gizmos.DrawIcon (transform.position, "SpawnPoint");
    }
}
