/*
 * Holds a walking or running state that selects speed and rotation speed from the
 * GlobalAIMovementParameters singleton, and keeps the warden's running animation in step with that
 * state. StartRunning and StopRunning only change the state; Update notices the change and starts
 * or stops the animation.
 */
using UnityEngine;
using System.Collections;

public class AISpeed : MonoBehaviour {
	
	public enum State { walking, running }
	
	State movementState = State.walking;
	bool runningAnimationEnabled = false;

	public State MovementState { get { return movementState; } }
	public float Speed {
		get {
			switch (movementState) {
			case State.walking:
				return GlobalAIMovementParameters.Instance.WalkSpeedModified;
			case State.running:
				return GlobalAIMovementParameters.Instance.RunSpeedModified;
			default:
				return GlobalAIMovementParameters.Instance.WalkSpeedModified;
			}
		}
	}
	
	public float RotationSpeed {
		get {
			switch (movementState) {
			case State.walking:
				return GlobalAIMovementParameters.Instance.WalkRotationSpeedModified;
			case State.running:
				return GlobalAIMovementParameters.Instance.RunRotationSpeedModified;
			default:
				return GlobalAIMovementParameters.Instance.WalkRotationSpeedModified;
			}
		}
	}
	
	void Update() {
		// RunIn3Frames sets runningAnimationEnabled at once, so the run animation is started only
		// one time, three frames later and only if the agent is still running. Going back to
		// walking looks for the handler in children first, then on the great-grandparent.
		if (movementState == State.running && !runningAnimationEnabled) {
			StartCoroutine(RunIn3Frames());
		}
		else if (movementState == State.walking && runningAnimationEnabled) {
			WardenAnimationEventHandler animationEvents = gameObject.GetComponentInChildren<WardenAnimationEventHandler>();
			
			if (!animationEvents) {
				animationEvents = transform.parent.parent.parent.GetComponent<WardenAnimationEventHandler>();
			}
			
			StartCoroutine(animationEvents.StopRunning());
			runningAnimationEnabled = false;
		}
	}
	
	IEnumerator RunIn3Frames() {
		runningAnimationEnabled = true;
		
		for (int i = 0; i < 3; i++) {
			yield return new WaitForEndOfFrame();
		}
	
		WardenAnimationEventHandler animationEvents = gameObject.GetComponentInChildren<WardenAnimationEventHandler>();
		
		if (movementState == State.running && animationEvents)
			StartCoroutine(animationEvents.StartRunning());
	}

	public void StartRunning()
	{
		movementState = State.running;
	}

	public void StopRunning()
	{
		movementState = State.walking;
	}
}
