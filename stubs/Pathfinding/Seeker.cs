// Stand-in for the A* path library, written from its callers here: the component that asks the
// scene's AstarPath for paths and hands them to a callback.
using UnityEngine;
using Pathfinding;

/// <summary>
/// Requests paths from AstarPath.active. The search runs at once, and the callback is called
/// before StartPath returns, also when the path failed (then path.error is true).
/// </summary>
public class Seeker : MonoBehaviour {

	Path lastPath;

	/// <summary>The last path this seeker started.</summary>
	public Path GetCurrentPath () {
		return lastPath;
	}

	public Path StartPath (Vector3 start, Vector3 end, OnPathDelegate callback) {
		Path p = new Path(start, end, callback);
		string error;
		Vector3[] points = Find(start, end, out error);
		if (points == null) {
			p.LogError(error);
		} else {
			p.vectorPath = points;
		}
		return Finish(p);
	}

	static Vector3[] Find (Vector3 start, Vector3 end, out string error) {
		AstarPath astar = AstarPath.active;
		if (!astar) {
			error = "There is no AstarPath object in the scene";
			return null;
		}
		return astar.FindPath(start, end, out error);
	}

	Path Finish (Path p) {
		lastPath = p;
		if (p.callback != null) {
			p.callback(p);
		}
		return p;
	}
}
