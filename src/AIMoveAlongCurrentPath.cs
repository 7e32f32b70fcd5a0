using UnityEngine;

public class AIMoveAlongCurrentPath : AIPathfindingBehaviour {

	void Update() {
		
		//gets the last point of the path and sets the target to it
		if(path != null)
		{
			if (path.Length > 0)
			{
				// Aims at the last point of the current path, so the end check measures against
				// the path's own end.
				target = path[path.Length - 1];
			}
		}
		
		UpdateLowlevelPathfinding();
	}
	
	protected override void ReachedEndOfPath() {
		
	}
	
	protected override void NewStart() {
		
	}
}
