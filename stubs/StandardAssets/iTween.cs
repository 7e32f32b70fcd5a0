// Stand-in for iTween, the tweening package (third party), written from its callers in src/ (the
// Cam*.cs menu camera scripts: MoveTo along a path, facing a target); it is not the original code.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// MoveTo adds an iTween to the object, which moves it along the path over the given time, eased,
/// facing the look target, and removes itself once the object sits on the last node.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutQuad }

	/// <summary>A Hashtable from alternating keys and values: Hash("time", 3, "path", nodes).</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash needs pairs of keys and values; got " + args.Length + " arguments.");
			return table;
		}
		for (int i = 0; i < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>
	/// Moves target along args["path"] (Vector3[]) in args["time"] seconds (default 1), with
	/// args["easetype"] (default linear), turning it to face args["looktarget"] (a Transform) if given.
	/// The object starts at the first node. A new MoveTo replaces one still running on the object.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		if (target == null || args == null)
		{
			Debug.LogWarning("iTween.MoveTo needs an object and its arguments.");
			return;
		}
		Vector3[] path = args["path"] as Vector3[];
		if (path == null || path.Length == 0)
		{
			Debug.LogWarning("iTween.MoveTo on " + target.name + " has no path to follow.");
			return;
		}

		foreach (iTween running in target.GetComponents<iTween>())
		{
			running.enabled = false;
			Destroy(running);
		}

		iTween tween = target.AddComponent<iTween>();
		tween.path = (Vector3[])path.Clone();
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.lookTarget = args["looktarget"] as Transform;
		tween.easeType = args["easetype"] is EaseType ? (EaseType)args["easetype"] : EaseType.linear;
	}

	// The tween this component runs.
	Vector3[] path;
	float time;
	Transform lookTarget;
	EaseType easeType;
	float elapsed;

	void Update()
	{
		if (path == null) return;

		elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		bool finished = t >= 1f;

		transform.position = finished ? path[path.Length - 1] : PointAt(Ease(t));
		if (lookTarget) transform.LookAt(lookTarget);

		if (finished)
		{
			path = null;
			Destroy(this);
		}
	}

	float Ease(float t)
	{
		switch (easeType)
		{
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			default: return t;
		}
	}

	/// <summary>The point a fraction f of the way along the path, measured by length through the nodes.</summary>
	Vector3 PointAt(float f)
	{
		if (path.Length == 1) return path[0];
		float total = 0f;
		for (int i = 1; i < path.Length; i++) total += Vector3.Distance(path[i - 1], path[i]);
		if (total <= 0f) return path[path.Length - 1];

		float remaining = Mathf.Clamp01(f) * total;
		for (int i = 1; i < path.Length; i++)
		{
			float segment = Vector3.Distance(path[i - 1], path[i]);
			if (remaining <= segment && segment > 0f)
				return Vector3.Lerp(path[i - 1], path[i], remaining / segment);
			remaining -= segment;
		}
		return path[path.Length - 1];
	}
}
