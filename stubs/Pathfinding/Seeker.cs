// Stand-in for the A* path library, written from its callers here: the component that asks the
// scene's AstarPath for paths and hands them to a callback.
using UnityEngine;
using Pathfinding;

/// <summary>
/// Requests paths from AstarPath.active. The search runs at once, and the callback is called
/// before StartPath returns, also when the path failed (then path.error is true).
/// </summary>
public class Seeker : MonoBehaviour {

	/// <summary>Called for paths started without a callback of their own.</summary>
	public OnPathDelegate pathCallback;

	Path lastPath;

	/// <summary>The last path this seeker started.</summary>
	public Path GetCurrentPath () {
		return lastPath;
	}

	public Path StartPath (Vector3 start, Vector3 end) {
		return StartPath(start, end, null);
	}

	public Path StartPath (Vector3 start, Vector3 end, OnPathDelegate callback) {
		Path p = new Path(start, end, callback ?? pathCallback);
		string error;
		Vector3[] points = Find(start, end, out error);
		if (points == null) {
			p.LogError(error);
		} else {
			p.vectorPath = points;
		}
		return Finish(p);
	}

	/// <summary>One search per target, with the results in the targets' order.</summary>
	public MultiTargetPath StartMultiTargetPath (Vector3 start, Vector3[] endPoints, OnPathDelegate callback) {
		MultiTargetPath p = new MultiTargetPath(start, endPoints, callback ?? pathCallback);
		float shortest = float.PositiveInfinity;
		for (int i = 0; i < p.targetPoints.Length; i++) {
			string error;
			Vector3[] points = Find(start, p.targetPoints[i], out error);
			p.validPaths[i] = points != null;
			p.vectorPaths[i] = points ?? new Vector3[0];
			if (points == null) {
				p.errorLog += (p.errorLog.Length > 0 ? "\n" : "") + error;
				continue;
			}
			float length = Path.Length(points);
			if (length < shortest) {
				shortest = length;
				p.vectorPath = points;
				p.endPoint = p.targetPoints[i];
			}
		}
		if (float.IsPositiveInfinity(shortest)) {
			p.error = true;
			if (p.errorLog.Length == 0) {
				p.errorLog = "No targets given";
			}
		}
		Finish(p);
		return p;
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
