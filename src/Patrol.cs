/*
 * Holds an ordered list of patrol points, reorders it by search weight and draws it as arrows in
 * the editor. CalculatePatrol brings every parked point back into the list and parks points whose
 * weight is below VisitThreshold. It then orders the rest with searched points first and the
 * others by falling weight, and flags the last one as the route's end.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
public class Patrol : MonoBehaviour {
    public _patrolType PatrolType;
	public enum _patrolType{
		normal,
		room,
	}
	public enum Direction{
		Forwards,
		Backwards
	};
    public bool repeat = true;

    [HideInInspector]
    public List<PatrolPoint> points = new List<PatrolPoint>();
	public bool alsoVisualizeWhenNotSelected = true;

	[HideInInspector]
	public List<PatrolPoint> unusedPoints = new List<PatrolPoint>();

    public void RemovePoint(PatrolPoint point)
    {
        points.Remove(point);
    }

	/// <summary>
	/// Returns -1 for an empty list. NaN means no distance has been recorded yet, and on a tie the
	/// earlier index is kept.
	/// </summary>
	public int IndexOfPatrolPointClosestTo(Vector3 target){
		float distance = float.NaN;
		int index = -1;
		for(int i=0;i<points.Count;++i){
			float d = Vector3.Distance(points[i].transform.position,target);
			if(float.IsNaN(distance) || d < distance){
				distance = d;
				index = i;
			}
		}
		return index;
	}

	public void CalculatePatrol() {
		
		List<int> indicesToRemove = new List<int>();
		// Parked points come back first, so each call judges every point against the current
		// weights.
		foreach(PatrolPoint p in unusedPoints){
			points.Add(p);	
		}
		unusedPoints.Clear();
		foreach(PatrolPoint p in points){
			PerformStandardSearch s = p.GetComponent<PerformStandardSearch>();
			// A point without PerformStandardSearch stays in the list, and the comparer gives it
			// negative infinity, so it ends up last.
			if(s == null){
				Debug.LogError("Room: "+name+" has no SearchpointBehaviour at: "+p.gameObject.name);
				continue;
			}
			s.lastPoint = false;
			if(s.searchWeight < PerformStandardSearch.VisitThreshold){
				unusedPoints.Add(p);
				indicesToRemove.Add(points.IndexOf(p));
			}
		}
		// Indices are removed from highest to lowest so the lower ones stay valid.
		indicesToRemove.Reverse();
		foreach(int index in indicesToRemove){
			points.RemoveAt(index);
		}
	
		// The list is sorted ascending and then reversed. Searched points, with a weight of
		// positive infinity, come first, followed by falling weight. Unsearched weights of 3 and 5
		// plus one searched point end up as searched, 5, 3.
		points.Sort(CompareRoomPointsByweight);
		points.Reverse();
		if (points.Count > 0)
		{
			// The lowest-weight remaining point is flagged as the route's end, if it is a search point.
			PerformStandardSearch last = points[points.Count - 1].GetComponentInChildren<PerformStandardSearch>();
			if(last != null){
				last.lastPoint = true;
			}
		}
	}


	private void OnDrawGizmos() {
		if (this.alsoVisualizeWhenNotSelected)
		{
			this.VisualizePatrol();
		}
	}

	private void OnDrawGizmosSelected() {
		this.VisualizePatrol();
	}
	
	private void VisualizePatrol() {
		Vector3 start;
		Gizmos.color = Color.Lerp(Color.black, Color.blue, 0.5f);
		if (this.points.Count > 0) {
			int j;
			// With repeat on, drawing starts from the last point, so the closing segment back to
			// the first point is also drawn. Each segment ends in a small arrowhead made from two
			// short lines about one unit back from its end point.
			if (!this.repeat) {
				start = this.points[0].transform.position;
				j = 1;
			}
			else {
				start = this.points[this.points.Count - 1].transform.position;
				j = 0;
			}
			while (j < this.points.Count) {
				Vector3 position = this.points[j].transform.position;
				Gizmos.DrawLine(start, position);
				Vector3 leftBarb = Vector3.MoveTowards(position, start, 1f);
				Vector3 rightBarb = leftBarb;
				leftBarb = Vector3.Lerp(position + Vector3.Cross(position - start, Vector3.up).normalized, leftBarb, 0.8f);
				Gizmos.DrawLine(position, leftBarb);
				rightBarb = Vector3.Lerp(position + Vector3.Cross(position - start, Vector3.down).normalized, rightBarb, 0.8f);
				Gizmos.DrawLine(position, rightBarb);
				start = this.points[j].transform.position;
				j++;
			}
		}
	}

	public void CenterParent() {
		if (this.points.Count == 0) {
			return;
		}
		// The parent is moved to the mean of the point positions, and the same offset is
		// subtracted from each point. Points at x=0 and x=4 with the parent at x=0 move the parent
		// to x=2. If the points are children of this transform, they stay where they were.
		Vector3 centre = this.points.Aggregate(Vector3.zero, (total,next) => total + next.transform.position) / this.points.Count;
		Vector3 offset = centre - this.transform.position;
		this.transform.position += offset;
		foreach (PatrolPoint point in this.points) {
			point.transform.position -= offset;
		}
	}
	
	private static int CompareRoomPointsByweight(PatrolPoint x,PatrolPoint y){
		float xSearchWeight = Single.NegativeInfinity;
		float ySearchWeight = Single.NegativeInfinity;
		
		PerformStandardSearch xSps = x.gameObject.GetComponent<PerformStandardSearch>();
		PerformStandardSearch ySps = y.gameObject.GetComponent<PerformStandardSearch>();
			
		if(xSps!=null){
			xSearchWeight = xSps.searchWeight;
		}else{
			Debug.LogError("No PerformStandardSearch at: "+x.gameObject.name);
		}
		if(ySps!=null){
			ySearchWeight = ySps.searchWeight;
		}else{
			Debug.LogError("No PerformStandardSearch at: "+y.gameObject.name);
		}
		
		// A searched point outranks any weight, replacing the value read above.
		if(xSps!=null && xSps.isSearched){
			xSearchWeight = Single.PositiveInfinity;
		}
		if(ySps!=null && ySps.isSearched){
			ySearchWeight = Single.PositiveInfinity;
		}
		return xSearchWeight.CompareTo(ySearchWeight);
	}

    
}
