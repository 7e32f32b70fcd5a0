/*
 * Drives one door between two rooms. Start finds the rooms one unit to either side along the door
 * frame's forward axis and registers with both; the player or a warden then opens or closes the
 * door through coroutines. The state field is the shared guard: both interact methods act only on
 * closed or open, so requests made while opening or closing are ignored. Player paths push the
 * player clear of the swing, emit a sound to wardens, then animate. Warden paths hand control to
 * the warden's animation handler and suspend its behavior and autonomous door use until the pass
 * ends.
 */
using UnityEngine;
using System.Collections;

public class DoorHandle : MonoBehaviour {
	
	// Set in editor
	public GameObject WardenStartPosOutside;
	public GameObject WardenStartPosInside;
	public GameObject WardenStartPosOutsideNoLight;
	public GameObject WardenStartPosInsideNoLight;
	public Transform  IKHandTarget;
	public Transform  IKElbowTarget;
	public Transform  IKSwitchHandTarget;
	public Transform  IKSwitchElbowTarget;
	public Animation doorAnim;
	public Transform doorPivot;
	public Transform doorBase;
	
	public bool debugToggleState = false;
	
	public Room roomPositiveZ;
	public Room roomNegativeZ;
	
	public AudioClip[] doorOpeningSounds;
	public AudioClip[] doorClosingSounds;
	
	public LightSwitch associatedLightSwitch;
	
	public State state = State.closed;
	
	public float runThroughWaitTime = 2.0f;
	
	public bool alwaysDrawGizmos = true;

	public Vector3 GizmoLocation{
		get{
			return transform.position+0.5f*transform.right;
		}
	}
	
	public float doorOpenVolume = 1f;
	public float doorCloseVolume = 1f;
	
	/// <summary>
	/// Lazily picks the switch in roomNegativeZ's lightSwithes nearest the door by straight-line
	/// distance and caches it in the field, so later reads skip the search. With an empty list it
	/// stays null and the search repeats on every read. It reads roomNegativeZ, which Start
	/// assigns.
	/// </summary>
	public LightSwitch AssociatedLightSwitch{
		get{
			if(!associatedLightSwitch){
				float bestDist=float.PositiveInfinity;
				LightSwitch bestLightSwitch = null;
				foreach(LightSwitch s in roomNegativeZ.lightSwithes){
					float len = (transform.position-s.transform.position).magnitude;
					if(len<bestDist){
						bestDist =len;
						bestLightSwitch = s;
					}
				}
				if(bestLightSwitch != null){
					associatedLightSwitch = bestLightSwitch;
				}
			}
			return associatedLightSwitch;
		}
	}
	
	
	
	public enum State{
		opening,
		closing,
		open,
		closed
	};
	
	// Use this for initialization
	private void Start()
	{
		// The great-grandparent's forward axis serves as the door normal; RoomOnOtherSideOfDoor
		// uses the same axis.
		Vector3 pointPositiveZ = transform.position + transform.parent.parent.parent.forward;
		Vector3 pointNegativeZ = transform.position - transform.parent.parent.parent.forward;
		roomNegativeZ = Room.FindCurrentRoom(pointNegativeZ);
		roomPositiveZ = Room.FindCurrentRoom(pointPositiveZ);
		// If either side has no room, both references are cleared and the component disables
		// itself, so the door registers with no room.
		if( !roomNegativeZ ){
			Debug.LogWarning("Door could not find room behind it",this);
			roomPositiveZ = null;
			enabled=false;
			return;
		}
		if( !roomPositiveZ ){
			Debug.LogWarning("Door could not find room in front of it",this);
			roomNegativeZ = null;
			enabled=false;
			return;
		}
		if( roomNegativeZ ){
			roomNegativeZ.AddDoor(this);
		}
		
		if( roomPositiveZ ){
			roomPositiveZ.AddDoor(this);
		}
		if( ! AssociatedLightSwitch ){
			Debug.LogWarning("No light switch associated with this door",this);
		}

		if(doorOpeningSounds.Length==0 || doorClosingSounds.Length == 0)
			Debug.LogWarning("No sounds has been added to door: "+ name);
	}
	
	// Update is called once per frame
	private void Update() {
		// Works as a one-shot inspector button: clearing the flag first makes one tick give
		// exactly one interaction.
		if(debugToggleState){
			debugToggleState = false;
			OnPlayerInteract();
		}
	}
	
	public void OnPlayerInteract(){
		if(state == State.closed){
			StartCoroutine(PlayerOpen());
		}else if(state == State.open){
			StartCoroutine(PlayerClose());
		}
	}
	
	/// <summary>
	/// Leaves state at closing rather than closed. The interact methods act only on closed or open,
	/// so they ignore this door from then on, unless a coroutine already in progress sets the state
	/// later.
	/// </summary>
	public void ShutDoorForever(){
		state = State.closing;
		
		doorAnim.Play("DoorClose");
		if(doorClosingSounds.Length > 0){
			audio.clip = doorClosingSounds[Random.Range(0,doorClosingSounds.Length)];
			audio.volume = doorCloseVolume;
			audio.Play();
		}
	}
	
	public void OnWardenInteract(GameObject warden){
		if(state == State.closed){
			StartCoroutine(WardenOpenClose(warden));		
		}else if (state == State.open){
			StartCoroutine(WardenClose(warden));
		}
	}
	
	// Moves the player out of the way when opening the door
	IEnumerator MovePlayerOutOfTheWay(){		
		// Approximate values
		float doorWidth = 1.1f;
		float playerRadius = 0.4f;

		// With no Player-tagged object this ends at once; otherwise it pushes one step per frame
		// until PushIntoRoom reports the player clear.
		var playerGO = GameObject.FindWithTag("Player");
		if(playerGO)
		{
			var player = playerGO.transform;
		
			bool isInsideArc = true;
			
			while(isInsideArc){				
				isInsideArc = PushIntoRoom(player, playerRadius,  doorWidth);
				yield return null;
			}
		}
	}
	
	// Moves the player out of the way when closing the door
	IEnumerator MovePlayerOutOfTheWayWhenClosing(){
		// Approximate values
		float doorWidth = 1.1f;
		float playerRadius = 0.4f;
		float pushIntoRoomAngle = 40.0f; // Min angle to push player into room rather than keeping them outside
		
		var player = GameObject.FindWithTag("Player").transform;
		
		bool isInsideArc = true;
		
		while(isInsideArc){
			Vector3 dirPivotToPlayer = player.position - doorPivot.position;
			dirPivotToPlayer.y = 0;
			
			// Angle on the floor plane between the pivot-to-player direction and doorBase's right
			// axis, i.e. how far round the swing the player stands.
			float doorAngle = Vector3.Angle(dirPivotToPlayer, doorBase.right);	
			bool inFrontOfDoor = Vector3.Dot(dirPivotToPlayer, doorBase.forward) < 0.0f;
			bool outsideAngleThreshold = doorAngle > pushIntoRoomAngle;
			bool outsideDoorArc = (dirPivotToPlayer.magnitude+playerRadius) > doorWidth;
			// On the front side, a player past 40 degrees or beyond the swing radius is pushed
			// further into the room; otherwise the player is pushed along doorBase.forward.
			// Example: at 30 degrees and 0.5 from the pivot, 0.5 + 0.4 = 0.9 is inside 1.1, so
			// PushOutOfRoom is used; at 50 degrees PushIntoRoom is used.
			bool pushIntoRoom = inFrontOfDoor && (outsideAngleThreshold || outsideDoorArc);
			// Beyond 100 degrees on the front side the player counts as clear and pushing stops.
			if(inFrontOfDoor && doorAngle > 100.0f){
				break;
			}
			isInsideArc = pushIntoRoom ? PushIntoRoom(player,playerRadius,doorWidth) : PushOutOfRoom(player,playerRadius);
			yield return null;
		}
	}
	
	/// <summary>
	/// Returns false without moving if the player is on doorBase's forward side, or if the distance
	/// from the pivot minus the radius exceeds doorWidth. Otherwise it steps the player straight
	/// away from the pivot at one unit per second and returns true. Example: 0.6 from the pivot
	/// gives 0.6 - 0.4 = 0.2, within 1.1, so the player moves.
	/// </summary>
	bool PushIntoRoom(Transform player, float playerRadius, float doorWidth){
		Vector3 dirPivotToPlayer = player.position - doorPivot.position;
		dirPivotToPlayer.y = 0;
		if(Vector3.Dot(doorBase.forward,dirPivotToPlayer) > 0){
			return false;			
		}
		
		float distRelativeToArc = dirPivotToPlayer.magnitude-playerRadius;
		if(distRelativeToArc>doorWidth){
			return false;
		}
		
		player.position += dirPivotToPlayer.normalized*Time.deltaTime;
		
		return true;
	}
	
	
	/// <summary>
	/// Always steps the player along doorBase.forward at one unit per second, then reports whether
	/// to continue. Opposite doorBase.forward the measure is distance plus radius, which is always
	/// positive, so pushing continues. On the forward side pushing continues while the distance is
	/// under radius + 0.3. Example: 0.6 away gives 0.4 - 0.6 + 0.3 = 0.1, so it continues; 0.8 away
	/// gives -0.1, so it stops.
	/// </summary>
	bool PushOutOfRoom(Transform player, float playerRadius){
		Vector3 dirDoorBaseToPlayer = player.position - doorBase.position;
		dirDoorBaseToPlayer.y = 0;
		float distRelativeToDoor =0.0f;
		
		if(Vector3.Dot(doorBase.forward,dirDoorBaseToPlayer) < 0.0f){
			distRelativeToDoor = dirDoorBaseToPlayer.magnitude + playerRadius;

		}else{
			distRelativeToDoor = playerRadius - dirDoorBaseToPlayer.magnitude; 
		}
		
		player.position+=doorBase.forward * Time.deltaTime;
		
		
		return (distRelativeToDoor + 0.3f) > 0.0f;
	}
	
	/// <summary>
	/// Leaves state at opening and polls at the end of each frame until the clip stops; the caller
	/// then sets open.
	/// </summary>
	IEnumerator OpenAndWait(){
		state = State.opening;
		doorAnim.Play("DoorOpen");
		if(doorOpeningSounds.Length > 0){
			audio.clip = doorOpeningSounds[Random.Range(0,doorOpeningSounds.Length)];
			audio.volume = doorOpenVolume;
			audio.Play();
		}	
		
		while (doorAnim.IsPlaying("DoorOpen")){
			yield return new WaitForEndOfFrame();
		}		 
	}
	IEnumerator CloseAndWait(){
		state = State.closing;
		doorAnim.Play("DoorClose");
		if(doorClosingSounds.Length > 0){
			audio.clip = doorClosingSounds[Random.Range(0,doorClosingSounds.Length)];
			audio.volume = doorCloseVolume;
			audio.Play();
		}    
		while (doorAnim.IsPlaying("DoorClose")){
			yield return new WaitForEndOfFrame();
		}		
	}
	
	
	
	
	
	// (when player interacts)
	IEnumerator PlayerOpen(){
		// Open door
		yield return StartCoroutine(MovePlayerOutOfTheWay());	
		// The sound goes out once the player is clear but before the animation starts.
		GlobalAIHearingParams.Instance.EmitDoorSoundToWardens(this,GlobalAIHearingParams.Instance.doorSoundRange);
		yield return StartCoroutine(OpenAndWait());
		state = State.open;
	}
	IEnumerator PlayerClose(){
		// Close door
		yield return StartCoroutine(MovePlayerOutOfTheWayWhenClosing());	
		GlobalAIHearingParams.Instance.EmitSoundToWardens(transform.position,GlobalAIHearingParams.Instance.doorSoundRange);
		
		yield return StartCoroutine(CloseAndWait());
		state = State.closed;
	}
	
	/// <summary>
	/// Opens, passes and closes in one warden action. The warden's behavior state is saved and
	/// restored at the end, and its AutonomousDoorInteracter stays disabled until 0.2 s after the
	/// pass. The door ends at closed whether or not a pass animation ran.
	/// </summary>
	IEnumerator WardenOpenClose(GameObject warden){	
		BehaviorRunner behaviorRunner = warden.GetComponent<BehaviorRunner>();
		BehaviorRunner.AIState previousState = behaviorRunner.state;
		behaviorRunner.stateForNextTick = BehaviorRunner.AIState.interacting;
		state = State.opening;
				
		WardenAnimationEventHandler animationEvents = warden.GetComponentInChildren<WardenAnimationEventHandler>();
		// Falls back to walking up the warden's ancestors until one carries the handler.
		if(!animationEvents && warden.transform.parent){
			var parent = warden.transform.parent;
			do {
				animationEvents = parent.GetComponent<WardenAnimationEventHandler>();
				parent = parent.parent;
				
			} while (!animationEvents);
		}

		AISpeed wardenSpeed = warden.GetComponent<AISpeed>();
		warden.GetComponent<AutonomousDoorInteracter>().enabled=false;

		Room destinationRoom = RoomOnOtherSideOfDoor(warden.transform.position);
		var playerGO = GameObject.FindWithTag("Player");
		Room playerRoom = null;
		if(playerGO)
		{
			playerRoom = Room.FindCurrentRoom(playerGO.transform.position);
		}
		// The running animation is used only while the warden runs, and not when the player is
		// hiding in the room the warden is heading into; in that case the warden stops running and
		// uses the slow interaction.
		var useRunningAnimation = wardenSpeed.MovementState == AISpeed.State.running && 
									(destinationRoom != playerRoom || PlayerState.Instance.currentState != PlayerState.State.hiding);
		// For two frames the interacting state is re-asserted each frame, then handleStateChange
		// is switched off; it is switched back on only after the pass.
		var startFrame = Time.frameCount;
		while(Time.frameCount < startFrame+2){
			behaviorRunner.stateForNextTick = BehaviorRunner.AIState.interacting;
			yield return new WaitForEndOfFrame();
			behaviorRunner.handleStateChange=false;
		}
		if(!useRunningAnimation){
			wardenSpeed.StopRunning();
		}
		// Entering an unlit roomNegativeZ passes the light switch, and entering a lit one passes
		// none. Heading into roomPositiveZ passes the switch only in the slow path with
		// roomNegativeZ lit. RunDoorInteract's second argument is true when heading into
		// roomPositiveZ.
		if(roomNegativeZ!=null && roomPositiveZ!=null){		
			//determine whether starting or ending outside
			IEnumerator doorPassAnimation = null;
			if(destinationRoom == roomNegativeZ && !roomNegativeZ.IsLit()){
				if(useRunningAnimation){
					doorPassAnimation = animationEvents.RunDoorInteract(this, false, false, AssociatedLightSwitch);
				}else{
					yield return StartCoroutine(animationEvents.RotateTowardDoor(WardenStartPosOutside.transform));
					// In the slow paths the pass runs only if the player is in the destination
					// room, or if the warden neither sees the player nor has a new sound (&& binds
					// before ||). Otherwise the warden only turns toward the door.
					if(playerRoom == destinationRoom || !warden.GetComponent<WardenVision>().PlayerSighted && !warden.GetComponent<WardenHearing>().NewSound)
						doorPassAnimation = animationEvents.EnterOpenCloseDoorLight(destinationRoom,AssociatedLightSwitch, doorAnim,IKHandTarget,IKElbowTarget,this);
				}
			}else if (destinationRoom == roomNegativeZ && roomNegativeZ.IsLit()){
				if(useRunningAnimation){
					doorPassAnimation = animationEvents.RunDoorInteract(this, false, false, null);
				}else{
					yield return StartCoroutine(animationEvents.RotateTowardDoor(WardenStartPosOutsideNoLight.transform));
					if(playerRoom == destinationRoom || !warden.GetComponent<WardenVision>().PlayerSighted && !warden.GetComponent<WardenHearing>().NewSound)
						doorPassAnimation = animationEvents.EnterOpenCloseDoor(destinationRoom,null,doorAnim,IKHandTarget,IKElbowTarget,this);
				}
			}else if (destinationRoom == roomPositiveZ && roomNegativeZ.IsLit()){
				if(useRunningAnimation){
					doorPassAnimation = animationEvents.RunDoorInteract(this, true, false, null);
				}else{
					yield return StartCoroutine(animationEvents.RotateTowardDoor(WardenStartPosInside.transform));
					if(playerRoom == destinationRoom || !warden.GetComponent<WardenVision>().PlayerSighted && !warden.GetComponent<WardenHearing>().NewSound)
						doorPassAnimation = animationEvents.ExitOpenCloseDoorLight(destinationRoom,AssociatedLightSwitch,doorAnim,IKHandTarget,IKElbowTarget,this,IKSwitchHandTarget,IKSwitchElbowTarget);
				}
			}else{
				if(useRunningAnimation){
					doorPassAnimation = animationEvents.RunDoorInteract(this, true, false, null);
				}else{
					yield return StartCoroutine(animationEvents.RotateTowardDoor(WardenStartPosInside.transform));
					if(playerRoom == destinationRoom || !warden.GetComponent<WardenVision>().PlayerSighted && !warden.GetComponent<WardenHearing>().NewSound)
						doorPassAnimation = animationEvents.ExitOpenCloseDoorLight(destinationRoom,null,doorAnim,IKHandTarget,IKElbowTarget,this,IKSwitchHandTarget,IKSwitchElbowTarget);
				}
			}
			if(doorPassAnimation!=null){
				yield return StartCoroutine(doorPassAnimation);
			}
			
		}else{
			Debug.Log("Warning: No rooms assigned to this door: "+transform.parent.parent.parent + " - Please place rooms");
		}
		behaviorRunner.handleStateChange=true;
		behaviorRunner.stateForNextTick = previousState;
		state = State.closed;	
		yield return new WaitForSeconds(0.2f);
		warden.GetComponent<AutonomousDoorInteracter>().enabled=true;
	}	
	
	/// <summary>
	/// Closes an open door with one RunDoorInteract call in closing mode; its second argument is
	/// true when the warden heads into roomNegativeZ. Unlike WardenOpenClose it leaves
	/// handleStateChange alone, and state becomes closed only after the 0.2 s wait and the
	/// re-enable.
	/// </summary>
	IEnumerator WardenClose(GameObject warden){
		BehaviorRunner behaviorRunner = warden.GetComponent<BehaviorRunner>();
		BehaviorRunner.AIState previousState = behaviorRunner.state;
		behaviorRunner.stateForNextTick = BehaviorRunner.AIState.interacting;
		state = State.closing;
		
		WardenAnimationEventHandler animationEvents = warden.GetComponentInChildren<WardenAnimationEventHandler>();
		if(!animationEvents){
			var parent = warden.transform.parent;
			do {
				animationEvents = parent.GetComponent<WardenAnimationEventHandler>();
				parent = parent.parent;
				
			} while (!animationEvents);
		}
		warden.GetComponent<AutonomousDoorInteracter>().enabled=false;
		
		Room destinationRoom = RoomOnOtherSideOfDoor(warden.transform.position);
		yield return StartCoroutine(animationEvents.RunDoorInteract(this,destinationRoom == roomNegativeZ,true, AssociatedLightSwitch));
		behaviorRunner.stateForNextTick=previousState;
		yield return new WaitForSeconds(0.2f);
		warden.GetComponent<AutonomousDoorInteracter>().enabled=true;
		state = State.closed;
	}	
	
	
	void OnDrawGizmos(){
		if(alwaysDrawGizmos)
			DrawGizmos();
	}
	
	void OnDrawGizmosSelected()
	{
		DrawGizmos();
		if(WardenStartPosOutside){
			Gizmos.color = Color.magenta;
			Gizmos.DrawCube(WardenStartPosOutside.transform.position, 0.15f*Vector3.one);
		}
		if(WardenStartPosInside){
			Gizmos.color = Color.cyan;
			Gizmos.DrawCube(WardenStartPosInside.transform.position, 0.15f*Vector3.one);
		}
	}
	
	/// <summary>
	/// Green means closed, red open and yellow opening or closing; the cube is drawn half a unit
	/// along the door's right axis.
	/// </summary>
	void DrawGizmos(){
		if(state == State.closed){
			Gizmos.color = Color.green;
		}else if(state == State.open){
			Gizmos.color = Color.red;
		}else{
			Gizmos.color = Color.yellow;
		}
		Gizmos.DrawCube(GizmoLocation, 0.15f*Vector3.one);
		
	}
	
	
	/// <summary>
	/// Picks the room on the far side from the given position, since displacement points from that
	/// position to the door frame. Example: a point one unit along -forward gives displacement
	/// +forward, dot 1 &gt; 0, so roomPositiveZ.
	/// </summary>
	public Room RoomOnOtherSideOfDoor(Vector3 position){
		Vector3 displacement = transform.parent.parent.parent.position - position;
		Vector3 forward = transform.parent.parent.parent.forward;
		if(Vector3.Dot(forward,displacement) > 0.0f)
			return roomPositiveZ;
		else
			return roomNegativeZ;
	}
	
	/// <summary>
	/// Uses the same random clip pick and volume as OpenAndWait, without touching state or the
	/// animation.
	/// </summary>
	public void PlayDoorOpeningSound() {
		if(doorOpeningSounds.Length > 0){
			audio.clip = doorOpeningSounds[Random.Range(0,doorOpeningSounds.Length)];
			audio.volume = doorOpenVolume;
			audio.Play();
		}	
	}
	
	public void PlayDoorClosingSound() {
		if(doorClosingSounds.Length > 0){
			audio.clip = doorClosingSounds[Random.Range(0,doorClosingSounds.Length)];
			audio.volume = doorCloseVolume;
			audio.Play();
		}
	}
	
}
