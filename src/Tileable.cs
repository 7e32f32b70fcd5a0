/*
 * Empty component that only marks the object it is attached to.
 */
using UnityEngine;

public class Tileable : MonoBehaviour 
{}
