// Stand-in for the A* path library, written from its callers here: the one geometry helper they
// use.
using UnityEngine;

public static class Mathfx {

	/// <summary>
	/// Distance from p to the segment from a to b: the nearest point is clamped to the segment, so
	/// past either end it is the distance to that end.
	/// </summary>
	public static float DistancePointSegmentStrict (Vector3 a, Vector3 b, Vector3 p) {
		Vector3 ab = b - a;
		float lengthSqr = ab.sqrMagnitude;
		if (lengthSqr < 1E-10f) {
			return Vector3.Distance(a, p);
		}
		float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / lengthSqr);
		return Vector3.Distance(a + ab * t, p);
	}
}
