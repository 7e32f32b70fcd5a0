/*
 * Runs a warden's behaviour as a state machine stepped once per frame from a coroutine. Each Step
 * runs the handler for the current state. The handler reads vision, hearing and the catch flag and
 * writes only stateForNextTick. When that differs from state, ExitOldState switches off the old
 * state's movement scripts and EnterNewState sets up the new ones before state is updated.
 * Transitions that play an alert or a room search clear handleStateChange and hand control to a
 * coroutine, which sets it back; while it is false, Step does nothing. A separate alert level
 * decays over time in Update.
 */
using UnityEngine;
using System.Collections;

public class BehaviorRunner : MonoBehaviour {
	
	public bool debugStateChanges = false;
	public bool debugPercepts = false;
	public bool breakOnStateChange = false;
	
	/// <summary>
	/// Gate for the whole machine: while false, Step, ExecuteCurrentState and EnterNewState do
	/// nothing, so percepts are ignored during alert and search coroutines.
	/// </summary>
	public bool handleStateChange = true;
	
	/// <summary>
	/// Each getter below looks its component up on first use and caches it; Unity's bool test also
	/// treats a destroyed component as missing, so it is looked up again then.
	/// </summary>
	private AIGoto _aiGoto;
	private AIGoto aiGoto {
		get {
			if (!_aiGoto) {
				_aiGoto = GetComponent<AIGoto>();
			}
			return _aiGoto;
		}
	}
	
	private AITurnToward _aiTurnToward;
	private AITurnToward aiTurnToward {
		get {
			if (!_aiTurnToward) {
				_aiTurnToward = GetComponent<AITurnToward>();
			}
			return _aiTurnToward;
		}	
	}
	
	private AIPatrol _aiPatrol;
	private AIPatrol aiPatrol {
		get {
			if (!_aiPatrol) {
				_aiPatrol = GetComponent<AIPatrol>();
			}
			return _aiPatrol;
		}	
	}
	
	private AIFollow _aiFollow;
	private AIFollow aiFollow {
		get {
			if (!_aiFollow) {
				_aiFollow = GetComponent<AIFollow>();
			}
			return _aiFollow;
		}	
	}
	
	private WardenVision _wardenVision;
	private WardenVision wardenVision {
		get {
			if (!_wardenVision) {
				_wardenVision = GetComponent<WardenVision>();
			}
			return _wardenVision;
		}
	}
	
	private WardenHearing _wardenHearing;
	private WardenHearing wardenHearing {
		get {
			if (!_wardenHearing) {
				_wardenHearing = GetComponent<WardenHearing>();
			}
			return _wardenHearing;
		}
	}
	
	private OpenDoorInspector _openDoorInspector;
	private OpenDoorInspector openDoorInspector {
		get {
			if (!_openDoorInspector) {
				_openDoorInspector = GetComponent<OpenDoorInspector>();
			}
			return _openDoorInspector;
		}
	}
	
	private AISpeed _aiSpeed;
	private AISpeed aiSpeed {
		get {
			if (!_aiSpeed) {
				_aiSpeed = GetComponent<AISpeed>();
			}
			return _aiSpeed;
		}
	}
	
	/// <summary>
	/// Found under the object tagged Player, not on this warden, so it is null when no player
	/// exists; every use below checks it first.
	/// </summary>
	private CatchThePlayer _catchThePlayer;
	private CatchThePlayer catchThePlayer {
		get {
			if (!_catchThePlayer) {
				GameObject playerGO = GameObject.FindWithTag("Player");
				if (playerGO) {
					_catchThePlayer = playerGO.GetComponentInChildren<CatchThePlayer>();
				}
			}
			return _catchThePlayer;
		}	
	}
	
	public enum AIState {
		patrolling,
		turning,
		hunting,
		investigatingLastSeen,
		investigatingSound,
		interacting,
		caughtPlayer,
	}
	
	// nothing to exit, enter patrolling
	public AIState state = AIState.patrolling;
	
	// default to staying in patrolling
	public AIState stateForNextTick = AIState.patrolling;
	
	/// <summary>
	/// Starts the stepping loop on each enable; the loop ends on its own once enabled is false.
	/// </summary>
	private void OnEnable() {
		StartCoroutine(StepEveryFrame());
	}
	
	public enum AIAlertState {
		AlertLevel1,
		AlertLevel2,
		AlertLevel3
	}
	private float alertStateTimer = 0.0f;
	public float AlertState2DecreaseTime = 5.0f;
	public float AlertState3DecreaseTime = 15.0f;
	private AIAlertState alertState = AIAlertState.AlertLevel1;
	/// <summary>
	/// Setting the level restarts its decay timer through resetAlertState, even when the same level
	/// is assigned again.
	/// </summary>
	public AIAlertState AlertState {
		get {
			return alertState;
		}
		set {
			alertState = resetAlertState(value);
		}
	}
	
	/// <summary>
	/// Example with AlertState3DecreaseTime at 15: setting level 3 gives a timer of 15. After about
	/// 10 seconds it falls below 5 and level 3 drops to 2, and at 0 it drops to 1.
	/// </summary>
	private void Update() {
		if (alertStateTimer > 0.0f) {
			alertStateTimer -= Time.deltaTime;
			if (alertStateTimer < 5.0f) {
				if (alertState == AIAlertState.AlertLevel3) {
					alertState = AIAlertState.AlertLevel2;
				}
			}
			if (alertStateTimer <= 0.0f) {
				alertStateTimer = 0.0f;
				alertState = AIAlertState.AlertLevel1;
			}
		}
	}
	
	
	/// <summary>
	/// WaitForEndOfFrame makes each Step run after that frame's Update calls.
	/// </summary>
	private IEnumerator StepEveryFrame() {
		while (enabled) {
			Step();
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Percepts are checked in priority order: caught, direct sight, peripheral sight, remembered
	/// sighting, then new sound. The first match wins; with none, the warden stays patrolling.
	/// </summary>
	public void Patrolling() {
		aiSpeed.StopRunning();
		
		if (catchThePlayer && catchThePlayer.playerCaught) {
			if (debugPercepts) { Debug.Log("Caught player! I want a reward!"); }
			stateForNextTick = AIState.caughtPlayer;
		}
		else if (wardenVision.CanSeePlayer()) {
			if (debugPercepts) { Debug.Log("Player spotted!"); }
			stateForNextTick = AIState.hunting;
		}
		else if (wardenVision.CanPeriphicallySeePlayer()) {
			if (debugPercepts) { Debug.Log("Player periphically spotted"); }
			stateForNextTick = AIState.turning;
		}
		else if (wardenVision.PlayerSighted) {
			stateForNextTick = AIState.investigatingLastSeen;
		}
		else if (wardenHearing.NewSound) {
			if (debugPercepts) { Debug.Log("Sound heard!"); }
			stateForNextTick = AIState.investigatingSound;
		}
	}
			
	/// <summary>
	/// While the player is only in the periphery, re-aims the turn at the player's current position
	/// and stays here; with no percept it returns to patrolling.
	/// </summary>
	public void Turning() {
		aiSpeed.StopRunning();
		
		if (wardenVision.CanSeePlayer()) {
			if (debugPercepts) { Debug.Log("Player spotted!"); }
			stateForNextTick = AIState.hunting;
		}
		else if (wardenVision.CanPeriphicallySeePlayer()) {
			aiTurnToward.target = wardenVision.player.position;
		}
		else if (wardenVision.PlayerSighted) {
			stateForNextTick = AIState.investigatingLastSeen;
		}
		else if (wardenHearing.NewSound) {
			if (debugPercepts) { Debug.Log("Sound heard!"); }
			stateForNextTick = AIState.investigatingSound;
		}
		else {
			// couldn't see what you heard or thought you saw; back to patrol
			stateForNextTick = AIState.patrolling;
		}
	}
	
	/// <summary>
	/// Hunting ends only while the player is out of the normal state or in a different room. Then
	/// peripheral sight leads to turning and lost sight leads to investigating the last seen
	/// position; otherwise the chase continues even without sight.
	/// </summary>
	public void Hunting() { 
		aiSpeed.StartRunning();
		
		if (catchThePlayer && catchThePlayer.playerCaught) {
			if (debugPercepts) { Debug.Log("Caught player! I want a reward!"); }
			stateForNextTick = AIState.caughtPlayer;
		}
		else if ((PlayerState.Instance.currentState != PlayerState.State.normal || Room.FindCurrentRoom(transform.position) != Room.FindCurrentRoom(wardenVision.player.position)) &&
		           wardenVision.CanPeriphicallySeePlayer()) {
			if (debugPercepts) { Debug.Log("Player still visible in periphery"); }
			stateForNextTick = AIState.turning;
		}
		else if ((PlayerState.Instance.currentState != PlayerState.State.normal || 
			      Room.FindCurrentRoom(transform.position) != Room.FindCurrentRoom(wardenVision.player.position)) && 
			     !wardenVision.CanSeePlayer()) {
			if (debugPercepts) { Debug.Log("Lost sight of player"); }
			stateForNextTick = AIState.investigatingLastSeen;
		}	
	}

	/// <summary>
	/// End of path is checked before a new sound, so reaching the destination wins. A repeat sound
	/// more than 0.1 units from the current target redirects the path; closer ones leave it as it
	/// is.
	/// </summary>
	public void InvestigatingSound() {
		aiSpeed.StartRunning();
		
		if (wardenVision.CanSeePlayer()) {
			if (debugPercepts) { Debug.Log("Player spotted!"); }
			stateForNextTick = AIState.hunting;
		}
		else if (wardenVision.CanPeriphicallySeePlayer()) {
			if (debugPercepts) { Debug.Log("Player periphically spotted"); }
			stateForNextTick = AIState.turning;
		}
		else if (wardenVision.PlayerSighted) {
			stateForNextTick = AIState.investigatingLastSeen;
		} 
		else if (aiGoto.endOfPathReached) {
			if (debugPercepts) { Debug.Log("Sound investigated..."); }
			stateForNextTick = AIState.patrolling;
		}	
		else if (wardenHearing.NewSound) {
			if (debugPercepts) { Debug.Log("Sound heard again!"); }
			if (Vector3.Distance(wardenHearing.LastHeardPosition, aiGoto.target) > 0.1f) {
				aiGoto.target = wardenHearing.LastHeardPosition;
				aiGoto.ResetFollowPath();
			}
		}
	}
	
	public void InvestigatingLastSeen() {
		aiSpeed.StartRunning();
		
		if (wardenVision.CanSeePlayer()) {
			if (debugPercepts) { Debug.Log("Player spotted!"); }
			stateForNextTick = AIState.hunting;
		}
		else if (wardenVision.CanPeriphicallySeePlayer()) {
			if (debugPercepts) { Debug.Log("Player periphically spotted"); }
			stateForNextTick = AIState.turning;
		}
		else if (wardenHearing.NewSound) {
			if (debugPercepts) { Debug.Log("Sound heard!"); }
			stateForNextTick = AIState.investigatingSound;
		}
		else if (aiGoto.endOfPathReached) {
			if (debugPercepts) { Debug.Log("Sight investigated..."); }
			stateForNextTick = AIState.patrolling;
		}
	}
	
	public void Interacting() {
		if (catchThePlayer && catchThePlayer.playerCaught) {
			if (debugPercepts) { Debug.Log("Caught player! I want a reward!"); }
			stateForNextTick = AIState.caughtPlayer;
		}
	}
	
	public void CaughtPlayer() {
		if (catchThePlayer) {
			aiSpeed.StopRunning();
			catchThePlayer.DoCatchThePlayer();
		}
	}
	
	/// <summary>
	/// ExitOldState can start a room search that clears handleStateChange, so the flag is checked
	/// again. EnterNewState is then skipped and state keeps its old value. Because stateForNextTick
	/// still differs, a later step completes the transition once the search sets the flag back.
	/// When the player is found hiding, the search enters the new state itself.
	/// </summary>
	public void Step() {
		if (handleStateChange) {
			ExecuteCurrentState();
			if (handleStateChange && state != stateForNextTick) {
				if (breakOnStateChange) {
					Debug.Break();
				}
				ExitOldState();
				if (handleStateChange) {
					EnterNewState();
				}
			}
		}
	}
	
	private void ExecuteCurrentState() {
		if (handleStateChange) {
			switch (state) {
			case AIState.patrolling:
				Patrolling();
				break;
			case AIState.turning:
				Turning();
				break;
			case AIState.investigatingSound:
				InvestigatingSound();
				break;
			case AIState.investigatingLastSeen:
				InvestigatingLastSeen();
				break;
			case AIState.hunting:
				Hunting();
				break;
			case AIState.caughtPlayer:
				CaughtPlayer();
				break;
			case AIState.interacting:
				Interacting();
				break;
			}
		}
	}
	
	/// <summary>
	/// For the investigation states, arriving at the destination consumes the percept and starts a
	/// room search there, carrying the pending state. endOfPathReached is cleared either way, so it
	/// cannot fire at the start of the next investigation.
	/// </summary>
	private void ExitOldState() {
		if (debugStateChanges) { Debug.Log("[" + Time.frameCount + "] Exiting " + stateForNextTick.ToString(), this); }
		
		switch (state) {
		case AIState.patrolling:
			openDoorInspector.enabled = false;
			aiPatrol.PausePatrolling();
			break;
		case AIState.turning:
			aiTurnToward.enabled = false;
			break;
		case AIState.hunting:
            GameState.Instance.enemiesSeeingPlayer--;
			aiFollow.enabled = false;
			break;
		case AIState.investigatingSound:
			if (aiGoto.endOfPathReached) {
				wardenHearing.ConsumeNewSound();
				handleStateChange = false;
				StartCoroutine(LookAroundAndSearchRoom(wardenHearing.LastHeardPosition, stateForNextTick));
			}
			aiGoto.endOfPathReached = false;
			aiGoto.enabled = false;
			break;
		case AIState.investigatingLastSeen:
			if (aiGoto.endOfPathReached) {
				wardenVision.ConsumePercept();
				handleStateChange = false;
				StartCoroutine(LookAroundAndSearchRoom(wardenVision.LastSightedPosition, stateForNextTick));
			}
			aiGoto.endOfPathReached = false;
			aiGoto.enabled = false;
			break;
		}
    }
	
	/// <summary>
	/// state is assigned last, so code run during entry, such as the alert coroutine's first check,
	/// still sees the previous state.
	/// </summary>
	private void EnterNewState() {
		if (debugStateChanges) { Debug.Log("[" + Time.frameCount + "] Entering " + stateForNextTick.ToString(), this); }
		
		switch (stateForNextTick) {
		case AIState.patrolling:
			openDoorInspector.enabled = true;
			aiPatrol.ResumePatrolling();
			break;
		// Turning and sound investigation leave their movement script off until
		// WardenAlertBeforeInvestigating enables it after the alert.
		case AIState.turning:
			aiTurnToward.target = wardenVision.player.position;
			handleStateChange = false;
			StartCoroutine(WardenAlertBeforeInvestigating(wardenVision.player.position, aiTurnToward));
			break;
		case AIState.hunting:
			wardenHearing.ConsumeNewSound();
			GameState.Instance.enemiesSeeingPlayer++;
			aiFollow.enabled = true;
			aiFollow.ResetFollowPath();
			break;
		case AIState.investigatingSound:
			aiPatrol.CleanupRoomPatrols();
			wardenHearing.ConsumeNewSound();
			wardenVision.ConsumePercept();
			aiGoto.target = wardenHearing.LastHeardPosition;
			// Coming from interacting keeps the previous roomIsTarget instead of taking it from
			// the percept.
			if (state != AIState.interacting) {
				aiGoto.roomIsTarget = !wardenHearing.SameRoomAsWarden;
			}
			aiGoto.enabled = false;
			aiGoto.ResetFollowPath ();
			handleStateChange = false;
			StartCoroutine(WardenAlertBeforeInvestigating(wardenHearing.LastHeardPosition, aiGoto));
			break;
		case AIState.investigatingLastSeen:
			aiPatrol.CleanupRoomPatrols();
			wardenHearing.ConsumeNewSound();
			aiGoto.target = wardenVision.LastSightedPosition;
			if (state != AIState.interacting) {
				aiGoto.roomIsTarget = !wardenVision.SameRoomAsWarden;
			}
			aiGoto.ResetFollowPath ();
			aiGoto.enabled = true;
			break;
		case AIState.caughtPlayer:
			GameState.Instance.enemiesSeeingPlayer++;
			break;
		case AIState.interacting:
			break;
		}
		
		state = stateForNextTick;
	}
	
	/// <summary>
	/// The code up to the first yield runs inside StartCoroutine, so state is still the one being
	/// left. The alert animation plays only when leaving patrolling without the player directly in
	/// view. The height is flattened so the turn is horizontal.
	/// </summary>
	private IEnumerator WardenAlertBeforeInvestigating(Vector3 perceptPos, MonoBehaviour scriptToEnableAtEnd) {
		perceptPos.y = transform.position.y;
		

		Vector3 dir = perceptPos - transform.position;
		

		if (!wardenVision.CanSeePlayer() && state == AIState.patrolling) {
			WardenAnimationEventHandler eventHandler = GetComponentInChildren<WardenAnimationEventHandler>();
			if (!eventHandler) {
				Transform t = transform.parent;
				while (t) {
					eventHandler = t.GetComponent<WardenAnimationEventHandler>();
					if (eventHandler) {
						break;
					}
					t = t.parent;
				}
			}
			yield return StartCoroutine(eventHandler.WardenAlertWhileStanding(transform.forward, dir));
		}
		scriptToEnableAtEnd.enabled = true;
		handleStateChange = true;
	}
	
	
	/// <summary>
	/// If the player is hiding in the searched position's room, plays a head search and enters the
	/// pending state directly. In every case the position is queued as a room patrol and stepping
	/// resumes.
	/// </summary>
	private IEnumerator LookAroundAndSearchRoom(Vector3 position, AIState newState) {
		aiSpeed.StopRunning();
		
		// check if player is hiding in a couch!
		GameObject playerGO = GameObject.FindWithTag("Player");
		if (PlayerState.Instance.currentState == PlayerState.State.hiding && playerGO && 
			Room.FindCurrentRoom(position) == Room.FindCurrentRoom(playerGO.transform.position)) {
			WardenAnimationEventHandler animationEvents = GetComponentInChildren<WardenAnimationEventHandler>();
			// Falls back to searching up the parents when the handler is not on a child, as the alert does.
			for (Transform t = transform.parent; !animationEvents && t; t = t.parent) {
				animationEvents = t.GetComponent<WardenAnimationEventHandler>();
			}
			yield return animationEvents.StartCoroutine(animationEvents.HeadSearchLeftRight());
			stateForNextTick = newState;
			EnterNewState ();
		}
		
		
		aiPatrol.PushRoomPatrol(position);
		handleStateChange = true;
	}
	
	
	/// <summary>
	/// Decay time is 0 for level 1, AlertState2DecreaseTime for level 2 and AlertState3DecreaseTime
	/// for level 3; the level is returned unchanged.
	/// </summary>
	private AIAlertState resetAlertState(AIAlertState state) {
		if ( state == AIAlertState.AlertLevel1) {
			alertStateTimer = 0.0f;
		} 
		else if (state == AIAlertState.AlertLevel2) {
			alertStateTimer = AlertState2DecreaseTime;
		}
		else if (state == AIAlertState.AlertLevel3) {
			alertStateTimer = AlertState3DecreaseTime;
		}
		else {
			Debug.Log("No Proper Value for AIAlertState");
		}
		return state;
	}
}
