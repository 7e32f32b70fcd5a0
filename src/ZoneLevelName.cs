/*
 * Component that only stores a level name on its object.
 */
using UnityEngine;

public class ZoneLevelName : MonoBehaviour
{
    public string levelName;
}
