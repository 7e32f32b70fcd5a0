/*
 * Component that stores a public stackTrace string on its GameObject.
 */
using UnityEngine;

public class Beacon : MonoBehaviour {
	public string stackTrace;

	void OnDrawGizmos () {
	}
}
