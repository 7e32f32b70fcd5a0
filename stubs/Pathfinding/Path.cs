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
	}

	/// <summary>
	/// Paths from one start to several targets: vectorPaths[i] is the path to the i-th target.
	/// </summary>
	public class MultiTargetPath : Path {
		public Vector3[][] vectorPaths;

		public MultiTargetPath (Vector3 start, OnPathDelegate callback) : base(start, start, callback) {
		}
	}
}
