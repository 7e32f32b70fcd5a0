// Stand-in for the A* path library, written from its callers here: the result of a path request.
using UnityEngine;

namespace Pathfinding {

	/// <summary>
	/// A finished path request. vectorPath runs from startPoint through the centres of the grid
	/// cells on the way to endPoint. When no path was found, error is true, errorLog says why and
	/// vectorPath is empty.
	/// </summary>
	public class Path {
		public Vector3 startPoint;
		public Vector3 endPoint;
		public Vector3[] vectorPath = new Vector3[0];
		public bool error;
		public string errorLog = "";
		/// <summary>What the Seeker calls when the path is done.</summary>
		public OnPathDelegate callback;

		public Path (Vector3 start, Vector3 end, OnPathDelegate callback) {
			startPoint = start;
			endPoint = end;
			this.callback = callback;
		}

		/// <summary>Marks the path as failed, with the reason.</summary>
		public void LogError (string message) {
			error = true;
			errorLog += (errorLog.Length > 0 ? "\n" : "") + message;
			vectorPath = new Vector3[0];
		}

		/// <summary>Sum of the lengths of vectorPath's segments.</summary>
		public float GetTotalLength () {
			return Length(vectorPath);
		}

		public static float Length (Vector3[] points) {
			float d = 0;
			for (int i = 1; points != null && i < points.Length; i++) {
				d += Vector3.Distance(points[i - 1], points[i]);
			}
			return d;
		}
	}

	/// <summary>
	/// Paths from one start to several targets, one search per target. vectorPaths[i] is the path to
	/// targetPoints[i] (empty when that target could not be reached, with validPaths[i] false).
	/// vectorPath is the shortest of the paths found; error is true only when none was found.
	/// </summary>
	public class MultiTargetPath : Path {
		public Vector3[] targetPoints;
		public Vector3[][] vectorPaths;
		public bool[] validPaths;

		public MultiTargetPath (Vector3 start, Vector3[] targets, OnPathDelegate callback) : base(start, start, callback) {
			targetPoints = targets ?? new Vector3[0];
			vectorPaths = new Vector3[targetPoints.Length][];
			validPaths = new bool[targetPoints.Length];
		}
	}
}
