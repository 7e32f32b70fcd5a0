// Stand-in for the A* path library, written from its callers here: the types that only the
// delegates and interfaces in src/Pathfinding/PathfindingTypes.cs name, and the navmesh
// controller that AIPathfindingBehaviour keeps a field of. None of them does anything.
using UnityEngine;

/// <summary>Only a field type in AIPathfindingBehaviour; nothing uses it.</summary>
public class NavmeshController : MonoBehaviour {
}

namespace Pathfinding {

	public class Node {
	}

	public class NavGraph {
	}

	public struct Int3 {
		public int x, y, z;
	}

	public class BBTree {
	}

	public struct GraphHitInfo {
		public Vector3 point;
	}

	public class AstarSerializer {
	}

	public class GraphUpdateObject {
	}
}
