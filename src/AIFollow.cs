using UnityEngine;

public class AIFollow : AIPathfindingBehaviour {
	public Transform targetTransform;

	protected override void ReachedEndOfPath() {
	}
	
	/// <summary>
	/// Retargets the player's current position every frame; new paths are still only requested on
	/// repath.
	/// </summary>
	public void Update () {
		// No target set and no player found: there is nothing to follow.
		if (!targetTransform)
			return;
		target = targetTransform.position;
		
		UpdateLowlevelPathfinding();
	}

	/// <summary>
	/// Dropping the path and index stops movement until the fresh Repath result arrives.
	/// </summary>
	public void ResetFollowPath()
	{
		path = null;
		pathIndex = -1;
		Repath();
	}
	
	protected override void NewStart() {
		// With no target assigned, follows the object tagged "Player" if there is one.
		if (!targetTransform) {
			GameObject go = GameObject.FindWithTag("Player");
			
			if (go) 
				targetTransform = go.transform;
		}
		
		Repath();
	}
}
