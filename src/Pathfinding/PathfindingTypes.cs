/*
 * Declares shared pathfinding types: enums for graph debug display, heuristics, logging, collider
 * shapes and neighbour counts. It also declares delegate signatures for path, graph and scan
 * callbacks, interfaces for graphs, navmeshes, serialization and path modifiers, and two plain
 * structs for voxel contour and mesh data.
 */
using UnityEngine;
using System.Collections.Generic;

public enum ConnectionType {
	Connection = 0,
	ModifyNode = 1
}

public delegate Vector3[] GetNextTargetDelegate (Pathfinding.Path p, Vector3 currentPosition);

public enum GraphDebugMode {
	Areas = 0,
	G = 1,
	H = 2,
	F = 3,
	Penalty = 4,
	Connections = 5
}

public enum Heuristic {
	Manhattan = 0,
	DiagonalManhattan = 1,
	Euclidean = 2,
	None = 3
}

public interface IFunnelGraph {
	void BuildFunnelCorridor (Pathfinding.Node[] path, int sIndex, int eIndex, List<Vector3> left, List<Vector3> right);
	void AddPortal (Pathfinding.Node n1, Pathfinding.Node n2, List<Vector3> left, List<Vector3> right);
}

public delegate void OnGraphDelegate (Pathfinding.NavGraph graph);
public delegate void OnPathDelegate (Pathfinding.Path p);
public delegate void OnScanDelegate (AstarPath script);
public delegate void OnVoidDelegate ();

public enum PathLog {
	None = 0,
	Normal = 1,
	Heavy = 2,
	InGame = 3,
	OnlyErrors = 4
}

/// <summary>
/// As structs these copy on assignment, but each copy still refers to the same arrays.
/// </summary>
public struct VoxelContour {
	public int nverts;
	public int[] verts;
	public int[] rverts;
	public int reg;
	public int area;
}

public struct VoxelMesh {
	public Pathfinding.Int3[] verts;
	public int[] tris;
}

namespace Pathfinding {

	public enum ColliderType {
		Sphere = 0,
		Capsule = 1,
		Ray = 2
	}

	public interface INavmesh {
		Int3[] vertices {
			get;
			set;
		}

		BBTree bbTree {
			get;
			set;
		}
	}

	public interface IPathModifier {
		int Priority {
			get;
			set;
		}

		ModifierData input {
			get;
		}

		ModifierData output {
			get;
		}

		void ApplyOriginal (Path p);
		void Apply (Path p, ModifierData source);
		void PreProcess (Path p);
	}

	public interface IRaycastableGraph {
		bool Linecast (Vector3 start, Vector3 end);
		bool Linecast (Vector3 start, Vector3 end, Node hint);
		bool Linecast (Vector3 start, Vector3 end, Node hint, out GraphHitInfo hit);
	}

	public interface ISerializableObject {
		void SerializeSettings (AstarSerializer serializer);
		void DeSerializeSettings (AstarSerializer serializer);
	}

	public interface ISerializableGraph : ISerializableObject {
		void SerializeNodes (Node[] nodes, AstarSerializer serializer);
		void DeSerializeNodes (Node[] nodes, AstarSerializer serializer);
		Node[] CreateNodes (int num);
	}

	public interface ISerializableGraphEditor {
		void SerializeSettings (NavGraph target, AstarSerializer serializer);
		void DeSerializeSettings (NavGraph target, AstarSerializer serializer);
	}

	public interface IUpdatableGraph {
		void UpdateArea (GraphUpdateObject o);
	}

	/// <summary>
	/// Flags enum, so members combine with bitwise OR and are tested with AND.
	/// </summary>
	[System.Flags]
	public enum ModifierData {
		/// <summary>
		/// -1 has every bit set, so it contains each flag below.
		/// </summary>
		All = -1,
		StrictNodePath = 1,
		NodePath = 2,
		StrictVectorPath = 4,
		VectorPath = 8,
		Original = 16,
		None = 0,
		/// <summary>
		/// 3 is StrictNodePath | NodePath.
		/// </summary>
		Nodes = 3,
		/// <summary>
		/// 12 is StrictVectorPath | VectorPath.
		/// </summary>
		Vector = 12
	}

	/// <summary>
	/// The numbers run opposite to the names: ReallyHigh is 0 and ReallyLow is 20.
	/// </summary>
	public enum NearestNodePriority {
		ReallyLow = 20,
		Low = 8,
		Normal = 5,
		High = 1,
		ReallyHigh = 0
	}

	public enum NumNeighbours {
		Six = 0,
		Eight = 1
	}

	public enum RayDirection {
		Up = 0,
		Down = 1,
		Both = 2
	}
}
