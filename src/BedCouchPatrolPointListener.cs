/*
 * Raises AIPatrol.targetReached to newTargetReachedDistance while the current patrol point
 * searches a couch or bed hiding place. It restores the earlier value once the patrol moves to a
 * point that is not one of these.
 */
using UnityEngine;

public class BedCouchPatrolPointListener : PatrolPointChangeListener {
	private AIPatrol aiPatrol;
	private PerformStandardSearch pss;
	private bool prevWasInteresting = false;
	private float cachedTargetReached;
	public float newTargetReachedDistance = 1.0f;

	public override void NewStart(){
		aiPatrol = GetComponent<AIPatrol>();
		if(!aiPatrol){
			enabled = false;
		}
	}

	public override void PatrolPointChanged(PatrolPoint prev, PatrolPoint current) {
		pss = current.GetComponent<PerformStandardSearch>();
		bool isInterestingPoint = false;
		if (pss) {
			HidingPlace hp = pss.hidingPlace;
			if(hp){
				switch(hp.hidingPlaceType){
				case HidingPlace.HidingPlaceType.couch:
				case HidingPlace.HidingPlaceType.bed:
					isInterestingPoint = true;
				break;
				}
			}
		}
		// The old value is cached only on entering such a point, so a run of bed or couch points
		// does not overwrite it.
		if(isInterestingPoint && !prevWasInteresting){
			cachedTargetReached = aiPatrol.targetReached;
			aiPatrol.targetReached = newTargetReachedDistance;
			prevWasInteresting = true;
		}
		else if(!isInterestingPoint && prevWasInteresting){
			aiPatrol.targetReached = cachedTargetReached;
			prevWasInteresting = false;
		}
	}
}
