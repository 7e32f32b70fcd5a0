/*
 * Component holding a public levels count that defaults to 1.
 */
using UnityEngine;

public class AutoSelectParent : MonoBehaviour {
	public int levels = 1;
}
