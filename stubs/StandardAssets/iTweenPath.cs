// Stand-in for iTweenPath, the path helper of the iTween package (third party), written from its
// callers in src/ (the Cam*.cs menu camera scripts); it is not the original code.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named list of points, set up in the scene; while enabled it can be looked up by name with
/// GetPath, for iTween.MoveTo's "path".
/// </summary>
public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>(StringComparer.OrdinalIgnoreCase);

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(pathName))
			paths[pathName] = this;
	}

	void OnDisable()
	{
		iTweenPath registered;
		if (!string.IsNullOrEmpty(pathName) && paths.TryGetValue(pathName, out registered) && registered == this)
			paths.Remove(pathName);
	}

	/// <summary>The nodes of the enabled path with this name (case is ignored), or null when there is none.</summary>
	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && paths.TryGetValue(requestedName, out path) && path && path.isActiveAndEnabled)
			return path.nodes.ToArray();
		Debug.Log("iTweenPath: no path named \"" + requestedName + "\" exists.");
		return null;
	}
}
