/*
 * Detects a warden reaching the player through this object's trigger and runs the capture
 * sequence. A hunting warden only sets playerCaught; its BehaviorRunner then moves to caughtPlayer
 * and calls DoCatchThePlayer. An interacting warden that sees the player, or is within 1.25 units,
 * is taken over here directly. The capture freezes player and warden control and plays a catch
 * animation chosen by the hiding place or by how the two face each other. It then fades out and
 * reloads the last checkpoint.
 */
using UnityEngine;
using System.Collections;

public class CatchThePlayer : MonoBehaviour {
	
	public bool playerCaught = false;
	public bool rightFootDown = false;
	[HideInInspector] public HidingPlace hidingPlace;
	
	private bool waitingForRightFoot = false;
	
	private Transform player;
	[HideInInspector] public Transform warden;
	
	private bool onTriggerStayActivator;
	
	/// <summary>
	/// This object sits under the player; its parent is treated as the player throughout.
	/// </summary>
	private void Start () {
		player = transform.parent;
	}
	
	private void OnTriggerEnter (Collider other) {
		MaybeCatchThePlayer (other);
	}
	
	/// <summary>
	/// Once a catch is recorded, staying in the trigger no longer re-checks.
	/// </summary>
	private void OnTriggerStay (Collider other) {
		if (!onTriggerStayActivator) {
			MaybeCatchThePlayer (other);
		}
	}
	
	/// <summary>
	/// A catch needs a warden-tagged collider, no earlier catch and the player in the normal state,
	/// so a hiding player is never caught here.
	/// </summary>
	private void MaybeCatchThePlayer (Collider other) {
		if (other.gameObject.tag == "Warden" && !playerCaught &&
			PlayerState.Instance.currentState == PlayerState.State.normal ) {
			BehaviorRunner warden = other.GetComponent<BehaviorRunner>();
			if (warden && warden.state == BehaviorRunner.AIState.hunting) {
				this.warden = other.transform;
				playerCaught = true;
				onTriggerStayActivator = true;
			}
			else if (warden && warden.state == BehaviorRunner.AIState.interacting) {
				// check if warden is squaring up on player.
				WardenVision wardenOtherVision = other.GetComponent<WardenVision>();
				float distanceBetween = Vector3.Distance(transform.parent.position, other.transform.position);
				if ((wardenOtherVision && wardenOtherVision.CanSeePlayer()) || distanceBetween < 1.25f) {
					this.warden = other.transform;
					playerCaught = true;
					onTriggerStayActivator = true;
					// The warden's runner is shut off and forced into caughtPlayer, so this method
					// drives the rest of the catch itself.
					warden.enabled = false;
					warden.handleStateChange = false;
					warden.state = BehaviorRunner.AIState.caughtPlayer;
					warden.stateForNextTick = BehaviorRunner.AIState.caughtPlayer;
					warden.Step();
					
					
					
					// make the animation part a child for position adjustments
					WardenAnimationEventHandler animationEventsBehavior;
					// A parented warden takes its animation handler from three levels up and calls
					// makeAnimationChild on it; a root warden has the handler as a child.
					if (this.warden.parent != null) {
						animationEventsBehavior = this.warden.parent.parent.parent.GetComponent<WardenAnimationEventHandler>();
						animationEventsBehavior.makeAnimationChild();
					}
					else {
						animationEventsBehavior = this.warden.GetComponentInChildren<WardenAnimationEventHandler>();
					}
					
					// stop animation
					animationEventsBehavior.animation.Stop();
					// Snaps the animation object to a fixed local pose, turned 180 degrees about
					// Y.
					animationEventsBehavior.transform.localPosition = new Vector3(-0.03471565f,-1,0.00135994f);
					animationEventsBehavior.transform.localEulerAngles = new Vector3(0,180,0);
					
					// stop coroutines
					animationEventsBehavior.StopAllCoroutines();
					animationEventsBehavior.deactivateMovingScripts();
					
					// turn towards player
					Vector3 playerPosition = transform.parent.position;
					playerPosition.y = this.warden.transform.position.y;
					this.warden.transform.LookAt(playerPosition, Vector3.up);
					
					this.warden.GetComponent<AISpeed>().StopRunning();
					DoCatchThePlayer();
					

				}
			}
		}
	}
	
	
	
	/// <summary>
	/// The trigger follows the component, so disabling it stops all catch checks.
	/// </summary>
	private void OnEnable() {
		collider.enabled = true;
	}
	
	private void OnDisable() {
		collider.enabled = false;
	}
	
	/// <summary>
	/// KillPlayerAndReload sets the caught state before its first yield, and StartCoroutine runs it
	/// that far at once, so repeated calls start the sequence only once.
	/// </summary>
	public void DoCatchThePlayer() {
		if (PlayerState.Instance.currentState != PlayerState.State.caught) {
			StartCoroutine(KillPlayerAndReload());
		}
	}
	private IEnumerator KillPlayerAndReload() {
		if (warden.GetComponentInChildren<Animation>().gameObject.transform.localRotation.eulerAngles != new Vector3 (0,180,0)) {
			Quaternion rotation = warden.GetComponentInChildren<Animation>().gameObject.transform.localRotation;
			rotation.eulerAngles = new Vector3 (0,180,0);
			warden.GetComponentInChildren<Animation>().gameObject.transform.localRotation = rotation;
		}
		GameObject animObj = warden.GetComponentInChildren<Animation>().gameObject;
		animObj.animation["MotionGroup1"].weight = 0;
		animObj.GetComponent<LegController>().enabled = false;
		animObj.GetComponent<LegAnimator>().enabled = false;
		
		player.GetComponent<CharacterController>().radius = 0.3f;
		
		player.GetComponent<CharacterMotor>().canControl = false;
		player.GetComponent<InputController>().enabled = false;
		player.GetComponent<LeanToTheSide>().enabled = false;
		CameraController cameraController = player.GetComponentInChildren<CameraController>();
		if (cameraController) {
			cameraController.enabled = false;
		}
		player.GetComponent<PlayerFootstepSoundwaveEmitter>().enabled = false;
		player.GetComponent<HideController>().enabled = false;
		
		warden.GetComponent<CharacterController>().radius = 0.5f;
		warden.GetComponentInChildren<OpenDoorInspector>().enabled = false;
		warden.GetComponentInChildren<AutonomousDoorInteracter>().enabled = false;
		
		WardenAnimationEventHandler animationEvents = warden.GetComponentInChildren<WardenAnimationEventHandler>();
		
		// When hiding, the warden searches the hiding place: couch, bed and desk get a walk-up, a
		// closet a turn to its door, and an unlisted type goes straight to the fade. When normal,
		// a negative dot of the two forward vectors means they face opposite ways, which selects
		// the front catch; otherwise the back catch. Already caught ends without a reload.
		switch (PlayerState.Instance.currentState) {
		case PlayerState.State.hiding:
			PlayerState.Instance.currentState = PlayerState.State.caught;
			switch (hidingPlace.hidingPlaceType) {
			case HidingPlace.HidingPlaceType.couch:
			case HidingPlace.HidingPlaceType.bed:
				warden.GetComponent<AIPatrol>().enabled = false;
				yield return StartCoroutine(animationEvents.MoveToPointBeforeSearch(hidingPlace.WardenGoToFindPlayer));
				yield return StartCoroutine(animationEvents.CheckSofa());
				break;
			case HidingPlace.HidingPlaceType.desk:
				yield return StartCoroutine(animationEvents.MoveToPointBeforeSearch(hidingPlace.WardenGoToFindPlayer));
				yield return StartCoroutine(animationEvents.CheckTable());
				break;
			case HidingPlace.HidingPlaceType.closet:
				yield return StartCoroutine(animationEvents.RotateTowardDoor(hidingPlace.WardenGoToFindPlayer));
				yield return StartCoroutine(animationEvents.CheckCloset(hidingPlace.GetComponentInChildren<Animation>()));
				break;
			}
			break;
			
		case PlayerState.State.normal:
			StartCoroutine(TurnWardenTowardPlayer());
			PlayerState.Instance.currentState = PlayerState.State.caught;
			if (Vector3.Dot(warden.forward, player.forward) < 0.0f) {
				transform.parent.GetComponent<InputController>().enabled = false;
				transform.parent.GetComponent<CharacterMotor>().enabled = false;
				StartCoroutine(TurnPlayerTowardWarden());
				// Each catch has its own stopping distance and height drop; the turn target is
				// offset to the warden's left for the front catch and to its right for the back.
				yield return StartCoroutine(WaitUntilCertainDistance(2.40f, 0.215f));
				warden.GetComponent<AITurnToward>().enabled = true;
				warden.GetComponent<AITurnToward>().target = player.position + -warden.transform.right * 0.3f;
				yield return StartCoroutine(animationEvents.CatchPlayerHallwayFront());
			}
			else {
				transform.parent.GetComponent<InputController>().enabled = false;
				transform.parent.GetComponent<CharacterMotor>().enabled = false;

				yield return StartCoroutine(WaitUntilCertainDistance(2.28f, 0.158f));
				warden.GetComponent<AITurnToward>().enabled = true;
				warden.GetComponent<AITurnToward>().target = player.position + warden.transform.right * 0.7f;
				yield return StartCoroutine(animationEvents.CatchPlayerHallwayBack());
			}
			break;
		case PlayerState.State.caught:
			yield break;
		}
		yield return StartCoroutine(FadeToBlackAndReload());
	}
	
	/// <summary>
	/// Waits 3.5 seconds of frame time with the blur on. It then turns collisions back on between
	/// the player and the obstacle, interactable and warden layers (false means not ignored) and
	/// reloads.
	/// </summary>
	public static IEnumerator FadeToBlackAndReload() {
		float t = 3.5f;
		
		GameObject mainCamera = GameObject.FindWithTag("MainCamera");
		if (!mainCamera) {
			Debug.Log("main camera not found");
		}
		else {
			mainCamera.GetComponent<BlurVignetting>().enabled = true;
		}

		while (t > 0.0f) {
			t -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Obstacles"), LayerMask.NameToLayer("Player"), false);
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Interactable"), LayerMask.NameToLayer("Player"), false);
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("AIWardens"), false);
		
		GameState.Instance.LoadFromCheckpoint();
	}
	
	/// <summary>
	/// Counts only the right foot of the catching warden, and only while waitingForRightFoot is
	/// set.
	/// </summary>
	private void WardenRightFootOnGround(Transform wardenTransform) {
		if (wardenTransform == warden) {
			if (waitingForRightFoot) {
				rightFootDown = true;
			}
		}
	}
	
	/// <summary>
	/// Until this component is disabled, slerps the player toward the warden on the horizontal
	/// plane by speed times frame time each frame, then zeroes pitch and roll.
	/// </summary>
	private IEnumerator TurnPlayerTowardWarden () {
		while (enabled) {
			Vector3 dir = new Vector3(warden.position.x, 0.0f, warden.position.z) - 
				new Vector3(player.position.x, 0.0f, player.position.z);
			player.rotation = Quaternion.Slerp(player.rotation, Quaternion.LookRotation(dir, Vector3.up), 
				(GlobalAIMovementParameters.Instance.WalkRotationSpeedModified * Time.deltaTime));
			player.eulerAngles = new Vector3(0,player.eulerAngles.y,0);
			yield return new WaitForEndOfFrame();
		}
	}
	
	private IEnumerator TurnWardenTowardPlayer () {
		while (enabled) {
			Vector3 dir = new Vector3(player.position.x, 0.0f, player.position.z) - 
				new Vector3(warden.position.x, 0.0f, warden.position.z);
			warden.rotation = Quaternion.Slerp(warden.rotation, Quaternion.LookRotation(dir, Vector3.up), 
				GlobalAIMovementParameters.Instance.WalkRotationSpeedModified * Time.deltaTime);
			warden.eulerAngles = new Vector3(0,warden.eulerAngles.y,0);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Walks the warden toward the player until their horizontal distance is at most
	/// certainDistance; the do-while moves at least one frame. The overshoot is then removed: with
	/// 2.40 and a final 2.31, diff is 0.09. If a capsule cast from the player 0.09 along the
	/// warden-to-player direction hits an obstacle, the warden backs off 0.09; otherwise the player
	/// is pushed that far. The player is then lowered by heightFix.
	/// </summary>
	private IEnumerator WaitUntilCertainDistance(float certainDistance, float heightFix) {
		
		// move the warden toward player
		
		Vector3 wardenPos = warden.position;
		Vector3 playerPos = player.position;
		Vector3 dir;
		float dist;
		do {
			dir = (playerPos - wardenPos).normalized;
			warden.GetComponent<CharacterController>().SimpleMove(dir * GlobalAIMovementParameters.Instance.WalkSpeedModified);
			yield return new WaitForEndOfFrame();
			playerPos = player.position;
			wardenPos = warden.position;
			playerPos.y = 0;
			wardenPos.y = 0;
			dist = Vector3.Distance(playerPos, wardenPos);
		} while (dist > certainDistance);

		
		warden.GetComponent<AIFollow>().enabled = false;
		float diff = (certainDistance - dist);
		playerPos = player.position;
		wardenPos = warden.position;
		playerPos.y = wardenPos.y;
		dir = (playerPos - wardenPos).normalized;
		
		int layerMask = (1 << LayerMask.NameToLayer("Obstacles"));
		if (Physics.CapsuleCast(playerPos, playerPos + Vector3.up * player.GetComponent<CharacterController>().height, 
			player.GetComponent<CharacterController>().radius, dir, diff, layerMask)) {
			
			warden.position -= diff * dir;
		}
		else {
			player.position += diff * dir;
		}
		player.position -= heightFix * Vector3.up; 

	}
}
