/*
 * Follows a path to target using the base class's steering, and stops by setting endOfPathReached,
 * which Update checks before moving. The flag is set in four ways: the base class reaching the end
 * of the path, the agent standing in the same room as the target point while roomIsTarget is on,
 * the stuck check, and too much accumulated turning. ResetFollowPath clears the flag and requests
 * a fresh path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIGoto : AIPathfindingBehaviour {
	public bool roomIsTarget = false;
	public bool endOfPathReached = false;
	Room targetRoom;

	[Header("is stuck property")]
	//if distanceSamples number of distanceCheckInterval has elapsed since last check, and the character does not move passed the distancePercentageThreshold of a percentage of the potential distance that should be traveled, then mark position as stuck
	public int distanceSamples = 20;
	public float distancePercentageThreshold = 0.15f;

	[Header("Repeated rotation fix - don't lerp around own z axis")]
	public bool applyRotationAroundSelfFix = true;

	Vector3 lastPosition;

	Queue<float> distances = new Queue<float>();
	public float runningDistance = 0f;
	float distanceCheckInterval = 0.1f;
	public float potentialDistance = 0f;

	float totalRotation = 0f;
	float rotationDecaySpeed = 100f;
	float accumulatedRotationBeforeFix = 100f;
	float eulerYLastFrame = 0;

	protected override void ReachedEndOfPath() {
		endOfPathReached = true;
	}

	void OnEnable() {
		eulerYLastFrame = transform.rotation.eulerAngles.y;
		lastPosition = transform.position;

		StartCoroutine(CalculateRecentDistances());

	}

	/// <summary>
	/// Every 0.1 s this records the distance moved since the last sample and keeps a running sum
	/// over a queue of up to distanceSamples+1 samples. With 20 samples and speed 1.5,
	/// potentialDistance is 20*0.1*1.5 = 3, so moving less than 0.45 units counts as stuck; that
	/// ends the path, disables the component and pauses the editor.
	/// </summary>
	IEnumerator CalculateRecentDistances() {
		distances.Clear();
		runningDistance = 0f;
		while (enabled) {
			if (distances.Count > distanceSamples) {
				runningDistance -= distances.Dequeue();
			}
			float distance = Vector3.Distance(lastPosition, transform.position);
			runningDistance += distance;
			distances.Enqueue(distance);

			if (distances.Count >= distanceSamples) {
				potentialDistance = distanceSamples * distanceCheckInterval * aiSpeed.Speed;

				if ((runningDistance / potentialDistance) < distancePercentageThreshold) {
					endOfPathReached = true;
					enabled = false;
					Debug.LogWarning(string.Format("Moved less than {0:0.0}% of potential distance, am I stuck?", 100f * Mathf.Clamp01(runningDistance / potentialDistance)), this);
					Debug.Break();
					yield break;
				}
			}
			
			lastPosition = transform.position;

			yield return new WaitForSeconds(distanceCheckInterval);
		}
	}
	
	public void Update()
	{
		if (applyRotationAroundSelfFix) {
			float yRotationThisFrame = transform.rotation.eulerAngles.y;
			// Changes of 50 degrees or more are skipped, which ignores the jump when eulerAngles.y
			// wraps between 359 and 0. Turning decays at 100 degrees per second, so spinning at
			// 200 degrees per second nets 100 per second and trips the limit after about a second.
			if (Mathf.Abs(yRotationThisFrame - eulerYLastFrame) < 50f) {
				totalRotation += Mathf.Abs(yRotationThisFrame - eulerYLastFrame);
			}
			
			totalRotation -= Time.deltaTime * rotationDecaySpeed;
			
			eulerYLastFrame = transform.rotation.eulerAngles.y;
			
			if (totalRotation < 0f) {
				totalRotation = 0f;
			}
			
			if (totalRotation > accumulatedRotationBeforeFix) {
				endOfPathReached = true;
			}
		}
		
		if (endOfPathReached) {
			return;
		}
		
		if (path == null || pathIndex >= path.Length || pathIndex < 0) {
			return;
		}
		
		Vector3 t = target;
		t.y = transform.position.y;
		targetRoom = Room.FindCurrentRoom(t);
		
		if (roomIsTarget && Room.FindCurrentRoom(transform.position) == targetRoom) {
			endOfPathReached = true;
			return;
		}
		
		UpdateLowlevelPathfinding();
	}

	public void ResetFollowPath()
	{
		endOfPathReached = false;
		path = null;
		pathIndex = -1;
		Repath();
	}
	
	protected override void NewStart() {
		Repath();
	}
}
