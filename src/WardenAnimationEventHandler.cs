/*
 * Plays the warden model's scripted animation sequences on the legacy Animation component: door
 * entries and exits, hiding-spot checks, player catches, alert turns, head turns and running. Each
 * sequence is a coroutine that cross-fades one clip, checks that clip's time every frame to fire
 * one-shot actions guarded by local flags, and finishes when the clip stops playing. For clips
 * that move the whole body, makeAnimationParent detaches the model from the warden object and
 * hangs the warden under the Pelvis bone, makeAnimationChild undoes the swap, and LateUpdate holds
 * the warden's yaw and position once the clip passes its half-way point. Update eases the model's
 * local rotation and position back to rest whenever it has a parent, and it runs the deferred clip
 * switch armed by SetMoveCycleOnStop. The public Do* setters only raise flags, which the door
 * coroutines that take a DoorHandle read and clear on their next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This script must be attached to the same game object as the animations.
// This script is supposed to be on the warden's model.
public class WardenAnimationEventHandler : MonoBehaviour
{
	public const float CatchPlayerHallwayBackTime = 6f;
	public const float CatchPlayerHallwayBackStartDistance = 2.28f;

	public const float CatchPlayerHallwayFrontTime = 6f;
	public const float CatchPlayerHallwayFrontStartDistance = 2.4f;
	
	/// <summary>
	/// Clip that SetMoveCycleOnStop queues, so OnStopPlay cross-fades to it once the exit clip
	/// stops.
	/// </summary>
	public string NormalMoveGroup;
	
	public Vector3 camtestpos = Vector3.zero;
	/// <summary>
	/// Offset added to originalWardenPos by DoWardenMovement; StartWardenMovement resets it to
	/// zero.
	/// </summary>
	public Vector3 SetWardenpos = Vector3.zero;
	
	/// <summary>
	/// Bone that makeAnimationParent hangs the warden object under, so the warden follows the
	/// animated hips while the model itself has no parent.
	/// </summary>
	public Transform Pelvis;
	public Transform wardenRefObject;
	public Transform Bip001;
	/// <summary>
	/// While set, Update calls OnStopPlay every frame until playingClip stops; then the model
	/// cross-fades to clipToPlay and is re-childed.
	/// </summary>
	private bool onStopPlayActive;
	private string playingClip;
	private string clipToPlay;
	public bool doWardenMovement;
	public Transform animationTransform;
	/// <summary>
	/// The model's parent, captured in Start; the AI scripts, the root fix and the parenting swap
	/// all go through this object.
	/// </summary>
	private GameObject warden;
	public bool ShowDetails;
	/// <summary>
	/// Shared by the door coroutines so each door clip starts only once per sequence; each of them
	/// resets it on exit.
	/// </summary>
	private bool playingDoorAnimation;
	
	/// <summary>
	/// Shared arm-IK flag; the door coroutines set it when the IK blend starts and clear it on
	/// exit, so a sequence left unfinished leaves it set for the next one.
	/// </summary>
	private bool IKEnabled;
	public Vector3 wardenRotationToSet;

	public IKLimbCS LeftArmIK;
	public IKLimbCS RightArmIK;
	
	/// <summary>
	/// Warden yaw captured when the root fix starts; LateUpdate turns the model by however far the
	/// warden's yaw has drifted from it.
	/// </summary>
	public float fixInitialRotation;
	/// <summary>
	/// Warden position baseline for the root fix; LateUpdate overwrites it every frame, so each
	/// frame corrects only the drift since the previous frame.
	/// </summary>
	public Vector3 fixInitialPosition = Vector3.zero;
	
	/// <summary>
	/// Turned on by the sequences past the half-way point of a body clip and off after
	/// makeAnimationChild; LateUpdate applies the fix only while it is set.
	/// </summary>
	private bool runningRotationPositionFix;

	// Hand objects
	public GameObject RightHand;
	public GameObject LeftHand;
	
	// Look at target
	public Transform lookAtTarget;
	
	/// <summary>
	/// Enables the per-frame head and neck offsets in LateUpdate; CheckSofaNoPlayerDirect also uses
	/// it as its one-shot guard for the head turn.
	/// </summary>
	public bool DoHeadLookAt;
	/// <summary>
	/// Euler offsets added on top of the animated head and neck local rotations; the head-turn
	/// coroutines ramp these at 30 degrees per second for the head.
	/// </summary>
	public Vector3 addedRotationToHead;
	public Vector3 addedRotationToNeck = Vector3.zero;
	
	// Need to know both
	public Transform theHead;
	public Transform theNeck;
	
	// Mixing transform for the door running animation
	public Transform lowerSpine;
	
	// Get reference to door sounds
	public bool playThis;	
	public Transform soundDirection;
	/// <summary>
	/// Raised by DoPlayDoorOpeningSound and DoPlayDoorClosingSound and cleared by whichever door
	/// coroutine plays the sound; a flag raised with no such coroutine running stays set until one
	/// starts.
	/// </summary>
	private bool playDoorOpeningSound;
	private bool playDoorClosingSound;
	
	/// <summary>
	/// Raised by DoToggleLight; the entry coroutines use it to switch an unlit room on,
	/// ExitOpenCloseDoorLight to switch a lit room off.
	/// </summary>
	private bool toggleLight;
	
	// Used to store original world position of warden when doing special
	// (hardcoded) movement
	private Vector3 originalWardenPos = Vector3.zero;
	
	// We wan't to store original values
	private Quaternion animationLocalRot = Quaternion.identity;
	/// <summary>
	/// Local pose of the model saved in makeAnimationParent just before detaching; TransRot and
	/// ResetPositionAfterAnimationMoves put it back.
	/// </summary>
	private Vector3 animationLocalPos = Vector3.zero;
	
	// These should be taken from a single object (for consistency)
	private string DoneEnterLight = "DoneEnterLight_finalCopy";
	private string DoneExitLight = "DoneExitLight_finalCopy";
	
	private string DoneEnterNoLight = "DoneEnterNoLight";
	
	// Use this sneaky variable to deactivate scripts depending on wether parenting is active
	public bool DMSOAP = true;
	
	// Visual syringe game objects
	public GameObject SyringePartOne;
	public GameObject SyringePartTwo;
	
	/// <summary>
	/// The six AI movement components taken from the warden in Start.
	/// </summary>
	private List<MonoBehaviour> aiMoveScripts = new List<MonoBehaviour>();
	/// <summary>
	/// Only the scripts that were enabled when parenting began, so activateMovingScripts re-enables
	/// exactly those.
	/// </summary>
	private List<MonoBehaviour> scriptsToEnable = new List<MonoBehaviour>();
	
	private WardenEyeController eyeControler;
	
	/// <summary>
	/// Requires the model to have a parent at start (the warden) and every named clip to exist on
	/// the Animation component, since each one is indexed directly.
	/// </summary>
	void Start()
	{
		eyeControler = gameObject.GetComponent<WardenEyeController>();
		
		warden = transform.parent.gameObject;
		
		aiMoveScripts.Add(warden.GetComponent<AIFollow>());
		aiMoveScripts.Add(warden.GetComponent<AIGoto>());
		aiMoveScripts.Add(warden.GetComponent<AIMoveAlongCurrentPath>());
		aiMoveScripts.Add(warden.GetComponent<AITurnToward>());
		aiMoveScripts.Add(warden.GetComponent<AIGoToTransform>());
		aiMoveScripts.Add(warden.GetComponent<AIPatrol>());

		// Rest position that Update eases the model back toward while it is a child of the warden.
		animationLocalPositionAtStart = transform.localPosition;

		// Inforce layer
		animation["WardenRun2_copy"].layer = 5;
		
		// Higher legacy layers take blend weight first, so these check and catch clips on layer 10
		// (and the door clips on 9) override the base movement clips on lower layers.
		animation["ClosetNoPlayer_finalCopy"].layer = 10;
		animation["CurtainsNoPlayer"].layer = 10;
		animation["TableDirectNoPlayer_finalCopy"].layer = 10;
		animation[DoneEnterLight].layer = 9;
		animation[DoneExitLight].layer = 9;
		animation[DoneEnterNoLight].layer = 9;
		animation["Closet"].layer = 10;
		animation["ClosetSyringe_finalCopy"].layer = 10;
		animation["Table"].layer = 10;
		animation["TableSyringe_finalCopy"].layer = 10;
		animation["SofaDirectNoPlayer_finalCopy"].layer = 10;
		animation["Sofa"].layer = 10;
		animation["SofaSyringe_finalCopy"].layer = 10;
		
		// The true flag includes the head's children, so this clip animates only the head subtree,
		// on layer 20 above the body clips.
		animation["HeadLeftRight_copy"].AddMixingTransform(theHead, true);
		animation["HeadLeftRight_copy"].layer = 20;
		
		animation["Alert90Left"].layer = 20;
		// Additive alert turns add a neck offset to whatever pose plays underneath instead of
		// replacing it.
		animation["Alert90Left"].blendMode = AnimationBlendMode.Additive;
		animation["Alert90Left"].AddMixingTransform(theNeck);
		
		animation["Alert45Left"].layer = 20;
		animation["Alert45Left"].blendMode = AnimationBlendMode.Additive;
		animation["Alert45Left"].AddMixingTransform(theNeck);
		
		animation["Alert90Right"].layer = 20;
		animation["Alert90Right"].blendMode = AnimationBlendMode.Additive;
		animation["Alert90Right"].AddMixingTransform(theNeck);
		
		animation["Alert45Right"].layer = 20;
		animation["Alert45Right"].blendMode = AnimationBlendMode.Additive;
		animation["Alert45Right"].AddMixingTransform(theNeck);
		
		// Unlike the other alerts this is a full-body clip blended normally;
		// WardenAlertWhileStanding plays it with the parenting swap.
		animation["Alert180"].layer = 10;
		
		// Layer 30 and a mixing transform at lowerSpine let this clip drive only that bone and its
		// children over the running motion; at 1.5x speed with WrapMode.Once it ends and IsPlaying
		// turns false.
		animation["WardenRunDoor"].layer = 30;
		animation["WardenRunDoor"].AddMixingTransform(lowerSpine);
		animation["WardenRunDoor"].speed = 1.5f;
		animation["WardenRunDoor"].wrapMode = WrapMode.Once;
		
		animation["CatchPlayerFront"].layer = 10;
		animation["CatchPlayerFrontSyringe"].layer = 10;
		
		animation["CatchPlayerBack"].layer = 10;
		animation["CatchPlayerBackSyringe_finalCopy"].layer = 10;
	}
	
	private Vector3 animationLocalPositionAtStart;
	
	/// <summary>
	/// Every frame: ease the model back toward its rest pose under the warden, then run the
	/// deferred clip switch if one is armed.
	/// </summary>
	void Update()
	{
		if(transform.parent != null)
		{
			// Exact Euler comparison; the block keeps stepping until all three angles land on the
			// clamps below.
			if(transform.localRotation.eulerAngles != new Vector3(0, 180, 0))
			{
				// 1.5 degrees per second on each axis; for example, a 3 degree roll takes 2
				// seconds to return.
				float moveSpeed = 1.5f * Time.deltaTime;
				
				Quaternion rot = transform.localRotation;
				Vector3 angles = rot.eulerAngles;
				
				if(angles.x != 0)
				{
					// eulerAngles comes back in 0 to 360, so values up to 180 are stepped down
					// toward 0 and values above 180 are stepped up toward 360, which is clamped to
					// 0; for example 350 climbs to 360 and becomes 0.
					if(angles.x <= 180f)
					{
						angles.x -= moveSpeed;
						
						if(angles.x < 0f)
						{
							angles.x = 0f;
						}
					}
					
					if(angles.x > 180f)
					{
						angles.x += moveSpeed;

						if(angles.x > 360f)
						{
							angles.x = 0f;
						}
					}
				}
				
				if(angles.z != 0)
				{
					if(angles.z <= 180f)
					{
						angles.z -= moveSpeed;
						
						if(angles.z < 0f)
						{
							angles.z = 0f;
						}
					}
					
					if(angles.z > 180f)
					{
						angles.z += moveSpeed;

						if(angles.z > 360f)
						{
							angles.z = 0f;
						}
					}
				}
				
				// Yaw moves toward 180 from either side and is clamped there, so it never
				// overshoots; 170 rises and 190 falls to 180.
				if(angles.y != 180f)
				{
					if(angles.y <= 180f)
					{
						angles.y += moveSpeed;
						
						if(angles.y > 180f)
						{
							angles.y = 180f;
						}
					}
					
					if(angles.y > 180f)
					{
						angles.y -= moveSpeed;

						if(angles.y < 180f)
						{
							angles.y = 180f;
						}
					}
				}
												
				rot.eulerAngles = angles;
				transform.localRotation = rot;
			}
		}
		
		
		// Position returns at 0.05 units per second per axis, clamped so it stops exactly on the
		// rest value; an x that is 0.1 below rest takes 2 seconds.
		if(transform.parent != null && transform.localPosition != animationLocalPositionAtStart)
		{
			float moveSpeed = 0.05f * Time.deltaTime;
			
			Vector3 restPosition = animationLocalPositionAtStart;
			
			Vector3 localPosition = transform.localPosition;
			
			if(localPosition.x != restPosition.x)
			{
				if(localPosition.x < restPosition.x)
				{
					localPosition.x += moveSpeed;
					
					if(localPosition.x > restPosition.x)
					{
						localPosition.x = restPosition.x;
					}
				}
				
				if(localPosition.x > restPosition.x)
				{
					localPosition.x -= moveSpeed;

					if(localPosition.x < restPosition.x)
					{
						localPosition.x = restPosition.x;
					}
				}
			}
			
			if(localPosition.y != restPosition.y)
			{
				if(localPosition.y < restPosition.y)
				{
					localPosition.y += moveSpeed;
					
					if(localPosition.y > restPosition.y)
					{
						localPosition.y = restPosition.y;
					}
				}
				
				if(localPosition.y > restPosition.y)
				{
					localPosition.y -= moveSpeed;

					if(localPosition.y < restPosition.y)
					{
						localPosition.y = restPosition.y;
					}
				}
			}
			
			if(localPosition.z != restPosition.z)
			{
				if(localPosition.z < restPosition.z)
				{
					localPosition.z += moveSpeed;
					
					if(localPosition.z > restPosition.z)
					{
						localPosition.z = restPosition.z;
					}
				}
				
				if(localPosition.z > restPosition.z)
				{
					localPosition.z -= moveSpeed;

					if(localPosition.z < restPosition.z)
					{
						localPosition.z = restPosition.z;
					}
				}
			}
												
			transform.localPosition = localPosition;
		}


		if (onStopPlayActive)
		{
			OnStopPlay();
		}
	}

	/// <summary>
	/// Runs after the animation has posed the bones, so the root fix and the head offsets below
	/// override what the clips sampled.
	/// </summary>
	private void LateUpdate()
	{		
		// Only do fix here
		// Makes sure that during parenting the warden stops in correct position and rotation
		if(runningRotationPositionFix)
		{
			// Gets the diff between animation rotation and should-be rotation
			float diffR = fixInitialRotation - warden.transform.rotation.eulerAngles.y;
			
			// We don't want negation (works for some reason)
			if (diffR < 0)
				diffR += 360;
			
			// Fix the warden rotation
			Quaternion tmpRot = transform.rotation;
			Vector3 tmpRotVec = tmpRot.eulerAngles;
			tmpRotVec.y += diffR;
			tmpRot.eulerAngles = tmpRotVec;
			transform.rotation = tmpRot;

			// Fix position
			float diffX = warden.transform.position.x - fixInitialPosition.x;
			float diffZ = warden.transform.position.z - fixInitialPosition.z;
			
			Vector3 tmpPos = transform.position;
			tmpPos.x -= diffX;
			tmpPos.z -= diffZ;
			tmpPos.y = transform.position.y;
			transform.position = tmpPos;
			// Rebase every frame so the next frame measures only new drift instead of correcting
			// the same offset again.
			fixInitialPosition = warden.transform.position;
		}
		
		// Adds the offsets to the local head and neck rotations each frame after animation has
		// written them.
		if(DoHeadLookAt)
		{
			// Do it
			Quaternion tmpRot = theHead.localRotation;
			Vector3 tmpRotVec = tmpRot.eulerAngles;
			tmpRotVec += this.addedRotationToHead;
			tmpRot.eulerAngles = tmpRotVec;

			theHead.localRotation = tmpRot;
			
			
			Quaternion tmpNeck = theNeck.localRotation;
			Vector3 tmpNeckVec = tmpNeck.eulerAngles;
			tmpNeckVec = tmpNeckVec + this.addedRotationToNeck;

			tmpNeck.eulerAngles = tmpNeckVec;
			theNeck.localRotation = tmpNeck;
		}

	}

	public void DoEvent()
	{
	}
	
	// Catch player from behind in the hallway
	public IEnumerator CatchPlayerHallwayBack()
	{
		
		string thisAnimation = "CatchPlayerBackSyringe_finalCopy";
		bool startedPlayerTurn = false;
		bool childed = false;
		bool unChilded = false;

		animation.CrossFade(thisAnimation, 0.5f);

		SyringePartOne.GetComponent<MeshRenderer>().enabled = true;
		SyringePartTwo.GetComponent<MeshRenderer>().enabled = true;
		
		eyeControler.lookAtTarget = GameObject.FindGameObjectWithTag("MainCamera").transform;

		while(animation.IsPlaying(thisAnimation))
		{
			// The base movement group takes the complement of the catch clip's weight, so as the
			// 0.5 second cross-fade brings the catch clip to 1 the movement group goes to 0.
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			// Main warden movement
			if(animation[thisAnimation].time > 1.6f && !startedPlayerTurn)
			{
				// TurnPlayerTowardWarden loops as long as this component is enabled; nothing here
				// stops it.
				StartCoroutine(TurnPlayerTowardWarden(GameObject.FindGameObjectWithTag("Player").transform, 5));
				startedPlayerTurn = true;
			}
			
			if(animation[thisAnimation].time > 3.4f && !childed)
			{
				GameObject.FindGameObjectWithTag("Girl").animation.Stop();
				MakePlayerChildOf(LeftHand);
				childed = true;
			}
			
			if(animation[thisAnimation].time > 5.9f && !unChilded)
			{
				MakePlayerNonChild();
				StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
				unChilded = true;
			}
			
			if(animation[thisAnimation].time > 5.9f)
			{
				GameObject.FindGameObjectWithTag("Girl").transform.position += Vector3.down * Time.deltaTime * 0.3f;
			}

            // One iteration per frame; the loop ends on the first frame the clip is no longer
            // playing.
            yield return new WaitForEndOfFrame();
		}
		
		// A clip that ends before 5.9 seconds starts the fade and reload here instead.
		if(!unChilded)
			StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
	}
	
	// Catch player from the front in the hallway
	public IEnumerator CatchPlayerHallwayFront()
	{
		// Same scheme as the back catch with no player turn and the Girl parented at 2.9 seconds;
		// the fade starts only from inside the loop, at 5.9 seconds.
		bool childed = false;
		bool unChilded = false;
		
		string thisAnimation = "CatchPlayerFrontSyringe_finalCopy";
		
		animation.CrossFade(thisAnimation, 0.5f);
		SyringePartOne.GetComponent<MeshRenderer>().enabled = true;
		SyringePartTwo.GetComponent<MeshRenderer>().enabled = true;
		
		eyeControler.lookAtTarget = GameObject.FindGameObjectWithTag("MainCamera").transform;
		
		while(animation.IsPlaying(thisAnimation))
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			if(animation[thisAnimation].time > 2.9f && !childed)
			{
				GameObject.FindGameObjectWithTag("Girl").animation.Stop();
				MakePlayerChildOf(LeftHand);
				childed = true;
			}
			
			if(animation[thisAnimation].time > 5.9f && !unChilded)
			{
				MakePlayerNonChild();
				StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
				unChilded = true;
			}
			
			if(animation[thisAnimation].time > 5.9f)
			{
				GameObject.FindGameObjectWithTag("Girl").transform.position += Vector3.down * Time.deltaTime * 0.3f;
			}

            yield return new WaitForEndOfFrame();
		}
    }
	
	public void CheckDoor(bool door, bool light)
	{
	}
	
	// Do warden movement
	public IEnumerator RotateTowardDoor(Transform goToTransform)
	{
		AIGoToTransform aiGoToTransform;
		BehaviorRunner behaviorRunner;

		if (transform.parent)
		{
			aiGoToTransform = transform.parent.GetComponent<AIGoToTransform>();
			behaviorRunner = transform.parent.GetComponent<BehaviorRunner>();
		}
		else
		{
			aiGoToTransform = GetComponentInChildren<AIGoToTransform>();
			behaviorRunner = GetComponentInChildren<BehaviorRunner>();
		}

		aiGoToTransform.enabled = true;
		// Reset before setting the target, so a done flag left from an earlier run does not end
		// the wait at once.
		aiGoToTransform.Reset();
		aiGoToTransform.target = goToTransform;

		while(!aiGoToTransform.done)
		{
			yield return new WaitForEndOfFrame();
		}
		
		aiGoToTransform.enabled = false;
	}
	
	/// <summary>
	/// Entry through a door with a light. The model is detached from the warden and LegAnimator is
	/// disabled, the right arm reaches for the handle with IK from 1.4 seconds, the door clip
	/// starts at 2.0, the IK releases after 7.8, and on exit everything is restored in reverse
	/// order.
	/// </summary>
	public IEnumerator EnterOpenCloseDoorLight(Room enterRoom, LightSwitch lightSwitch, Animation dooranimation, Transform IKHandTarget, Transform IKElbowTarget, DoorHandle doorHande)
	{
		string thisAnimation = DoneEnterLight;
		
		GetComponent<LegAnimator>().enabled = false;
		
		makeAnimationParent();
		
		animation.CrossFade(thisAnimation, 0.5f);
		
		while(animation.IsPlaying(thisAnimation))
		{
			if(playDoorOpeningSound)
			{
				doorHande.PlayDoorOpeningSound();
				playDoorOpeningSound = false;
			}
			
			if(playDoorClosingSound)
			{
				doorHande.PlayDoorClosingSound();
				playDoorClosingSound = false;
			}
					
			if(toggleLight)
			{
				// The check is only on isLit, so entering switches the room's light on and never
				// off.
				if(lightSwitch != null && !lightSwitch.room.isLit)
				{
					lightSwitch.OnPlayerInteract();
				}
		
				toggleLight = false;
			}
		
			animation["IdleMoving_copy"].weight = 1 - animation[thisAnimation].weight;
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			// IK blend goes from 0 to 1 at 2 per second, so the hand reaches the target 0.5
			// seconds after 1.4 seconds.
			if(animation[thisAnimation].time > 1.4f && !IKEnabled)
			{
				RightArmIK.target = IKHandTarget;
				RightArmIK.elbowTarget = IKElbowTarget;
				RightArmIK.EnableIK();
				RightArmIK.transition = 0f;
				IKEnabled = true;
			}
			
			if(IKEnabled && RightArmIK.transition < 1f)
			{
				RightArmIK.transition = RightArmIK.transition + Time.deltaTime * 2f;
			}
			
			// Release is fast: at 10 per second a full blend drops to zero in about 0.1 seconds,
			// and then the IK is disabled.
			if(animation[thisAnimation].time > 7.8f && IKEnabled)
			{
				if(RightArmIK.transition <= 0)
				{
					RightArmIK.DisableIK();
					IKEnabled = false;
				}
				else
				{
					RightArmIK.transition = RightArmIK.transition - Time.deltaTime * 10f;
				}
			}
		
			if(animation[thisAnimation].time > 2.0f && !playingDoorAnimation)
			{
				dooranimation.Play("EnterLight");
				
				playingDoorAnimation = true;
			}
			
			// Once the clip is past half its length and its weight is under 1, the warden's yaw
			// and position at that frame become the baseline that LateUpdate holds until the
			// coroutine ends.
			if(animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}

            yield return new WaitForEndOfFrame();
		}
		
		// Disabled again after the loop so a clip that ends before the release window cannot leave
		// the arm locked to the handle.
		RightArmIK.DisableIK();
		IKEnabled = false;
		
		makeAnimationChild();
		
		runningRotationPositionFix = false;

		playingDoorAnimation = false;
		
		GetComponent<LegAnimator>().enabled = true;
	}

	/// <summary>
	/// Exit through a lit door uses two IK phases: the left arm follows the door targets from 1.4
	/// seconds and releases after 8.8, while the right arm follows the light-switch targets passed
	/// as handleIKHand and handleIkElbow between 3.5 and 4.7 seconds.
	/// </summary>
	public IEnumerator ExitOpenCloseDoorLight(Room enterRoom, LightSwitch lightSwitch, Animation dooranimation, 
		Transform IKHandTarget, Transform IKElbowTarget, DoorHandle doorHande,
		Transform handleIKHand, Transform handleIkElbow)
	{
		bool LightIKEnabled = false;
		
		// Keeps the switch reach from arming a second time after LightIKEnabled drops at 4.7
		// seconds.
		bool didActivateSwitchIK = false;
		
		string thisAnimation = DoneExitLight;
		
		GetComponent<LegAnimator>().enabled = false;
		
		makeAnimationParent();
		
		animation.CrossFade(thisAnimation, 0.5f);
		
		while(animation.IsPlaying(thisAnimation))
		{
			if(!LightIKEnabled && animation[thisAnimation].time > 3.5f && !didActivateSwitchIK)
			{
				RightArmIK.target = handleIKHand;
				RightArmIK.elbowTarget = handleIkElbow;
				RightArmIK.EnableIK();
				RightArmIK.transition = 0f;
				LightIKEnabled = true;
				didActivateSwitchIK = true;
			}
			
			if(LightIKEnabled && RightArmIK.transition < 1f)
			{
				RightArmIK.transition = RightArmIK.transition + Time.deltaTime * 2f;
			}
			
			if(LightIKEnabled && animation[thisAnimation].time > 4.7f)
			{
				LightIKEnabled = false;
			}
			
			// After 4.7 seconds the right arm blends back out at 2 per second, taking 0.5 seconds
			// from full.
			if(!LightIKEnabled && RightArmIK.transition > 0f && animation[thisAnimation].time > 4.7f)
			{
				if(RightArmIK.transition <= 0)
				{
					RightArmIK.DisableIK();
				}
				else
				{
					RightArmIK.transition = RightArmIK.transition - Time.deltaTime * 2f;
				}
			}
			
			if(playDoorOpeningSound)
			{
				doorHande.PlayDoorOpeningSound();
				playDoorOpeningSound = false;
			}
			
			if(playDoorClosingSound)
			{
				doorHande.PlayDoorClosingSound();
				playDoorClosingSound = false;
			}
			
			if(toggleLight)
			{
				// The inverse of the entry rule: leaving turns the light off only when the room is
				// lit.
				if(lightSwitch != null && lightSwitch.room.isLit)
				{
					lightSwitch.OnPlayerInteract();
				}
				
				toggleLight = false;
			}
			
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			animation["IdleMoving_copy"].weight = 1 - animation[thisAnimation].weight;
			
			if(animation[thisAnimation].time > 1.4f && !IKEnabled)
			{
				LeftArmIK.target = IKHandTarget;
				LeftArmIK.elbowTarget = IKElbowTarget;
				LeftArmIK.EnableIK();
				LeftArmIK.transition = 0f;
				IKEnabled = true;
			}
			
			if(IKEnabled && LeftArmIK.transition < 1f)
			{
				LeftArmIK.transition = LeftArmIK.transition + Time.deltaTime * 2f;
			}
			
			if(animation[thisAnimation].time > 8.8f && IKEnabled)
			{
				if(LeftArmIK.transition <= 0)
				{
					LeftArmIK.DisableIK();
					IKEnabled = false;
				}
				else
				{
					LeftArmIK.transition = LeftArmIK.transition - Time.deltaTime * 10f;
				}
			}
			
			// The door clip starts at 1.4 seconds here, the same moment the left-arm IK engages.
			if(animation[thisAnimation].time > 1.4f && !playingDoorAnimation)
			{
				dooranimation.Play("ExitLight");

				playingDoorAnimation = true;
			}
			
			if(animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}

            yield return new WaitForEndOfFrame();
		}
		
		// Both arms are released because either phase may still hold a target when the clip ends.
		LeftArmIK.DisableIK();
		RightArmIK.DisableIK();
		IKEnabled = false;
		
		makeAnimationChild();
		
		runningRotationPositionFix = false;
		
		playingDoorAnimation = false;
		
		GetComponent<LegAnimator>().enabled = true;
	}
	
	/// <summary>
	/// Unlit variant of the entry: same steps as EnterOpenCloseDoorLight, with the door clip at 3.2
	/// seconds and the IK release after 10 seconds.
	/// </summary>
	public IEnumerator EnterOpenCloseDoor(Room enterRoom, LightSwitch lightSwitch, Animation dooranimation, 
		Transform IKHandTarget, Transform IKElbowTarget, DoorHandle doorHande)
	{
		string thisAnimation = DoneEnterNoLight;
		
		GetComponent<LegAnimator>().enabled = false;
		
		makeAnimationParent();
		
		animation.CrossFade(thisAnimation, 0.5f);
		
		while(animation.IsPlaying(thisAnimation))
		{
			if(playDoorOpeningSound)
			{
				doorHande.PlayDoorOpeningSound();
				playDoorOpeningSound = false;
			}
			
			if(playDoorClosingSound)
			{
				doorHande.PlayDoorClosingSound();
				playDoorClosingSound = false;
			}
					
			if(toggleLight)
			{
				if(lightSwitch != null && !lightSwitch.room.isLit)
				{
					lightSwitch.OnPlayerInteract();
				}
		
				toggleLight = false;
			}
		
			animation["IdleMoving_copy"].weight = 1 - animation[thisAnimation].weight;
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			// Right hand IK starts 2.4 seconds into the clip.
			if(animation[thisAnimation].time > 2.4f && !IKEnabled)
			{
				RightArmIK.target = IKHandTarget;
				RightArmIK.elbowTarget = IKElbowTarget;
				RightArmIK.EnableIK();
				RightArmIK.transition = 0f;
				IKEnabled = true;
			}
			
			if(IKEnabled && RightArmIK.transition < 1f)
			{
				RightArmIK.transition = RightArmIK.transition + Time.deltaTime * 2f;
			}
			
			if(animation[thisAnimation].time > 10f && IKEnabled)
			{
				if(RightArmIK.transition <= 0)
				{
					RightArmIK.DisableIK();
					IKEnabled = false;
				}
				else
				{
					RightArmIK.transition = RightArmIK.transition - Time.deltaTime * 10f;
				}
			}
		
			// Starts the door's own clip once per sequence; the shared flag is cleared at the end
			// so the next door sequence can start its clip.
			if(animation[thisAnimation].time > 3.2f && !playingDoorAnimation)
			{
				dooranimation.Play("EnterNoLight");
				
				playingDoorAnimation = true;
			}
			
			if(animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}

            yield return new WaitForEndOfFrame();
		}
		
		RightArmIK.DisableIK();
		IKEnabled = false;
		
		makeAnimationChild();
		
		runningRotationPositionFix = false;

		playingDoorAnimation = false;
		
		GetComponent<LegAnimator>().enabled = true;
	}
	
	/// <summary>
	/// Hands the re-childing to Update: SetMoveCycleOnStop arms OnStopPlay, which cross-fades to
	/// NormalMoveGroup and calls makeAnimationChild once this clip stops, so the coroutine only
	/// waits here.
	/// </summary>
	public IEnumerator ExitOpenCloseDoor(Room enterRoom, LightSwitch lightSwitch)
	{
		makeAnimationParent();
		animation.CrossFade("DoneExitNoLight", 0.5f);
		SetMoveCycleOnStop("DoneExitNoLight", 0.5f, true);
		
		while(animation.IsPlaying("DoneExitNoLight"))
		{
            yield return new WaitForEndOfFrame();
		}
	}
	
	public void IdleTurn180Surprise()
	{
		
	}
	
	/// <summary>
	/// Slower 0.9 second cross-fade into the closet check; the door clip starts once, 8.5 seconds
	/// in, and the model is re-childed when the clip ends.
	/// </summary>
	public IEnumerator CheckClosetNoPlayer(Animation doorAnim)
	{
		string thisAnimation = "ClosetNoPlayer_finalCopy";
		bool doorAnimIsPlaying = false;
		makeAnimationParent();
		animation.CrossFade(thisAnimation, 0.9f);
		
		while(animation.IsPlaying(thisAnimation))
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			if(animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}
			
			if(animation[thisAnimation].time > 8.5 && !doorAnimIsPlaying)
			{
				doorAnim.Play("PleaseDontCrash");
				doorAnimIsPlaying = true;
			}

            yield return new WaitForEndOfFrame();
		}
		
		makeAnimationChild();
		
		runningRotationPositionFix = false;
	}
	
	/// <summary>
	/// Closet catch, played with the model still under the warden. The syringe is shown, the closet
	/// door plays its first 2 seconds from 2.5 seconds on, the camera is turned toward the warden
	/// from 2.6, and the fade-and-reload starts at 14.5.
	/// </summary>
	public IEnumerator CheckCloset(Animation closetAnimation)
	{
		bool didLookAt = false;
		bool openedDoor = false;
		bool startedOpening = false;
		bool didFade = false;
		
		string thisAnimation = "ClosetSyringe_finalCopy";
		animation.CrossFade(thisAnimation, 0.5f);
		
		SyringePartOne.GetComponent<MeshRenderer>().enabled = true;
		SyringePartTwo.GetComponent<MeshRenderer>().enabled = true;
		
		eyeControler.lookAtTarget = GameObject.FindGameObjectWithTag("MainCamera").transform;
		
		while(animation.IsPlaying(thisAnimation))
		{
			// Called on every frame of the clip, not just once.
			GameObject.FindGameObjectWithTag("Girl").GetComponentInChildren<HideController>().StopMiniGame();
			
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			// The root fix is for a parented clip; this one plays with the model still a child of
			// the warden.
			if(transform.parent != warden.transform && animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}
			
			// Handle door animation
			if(animation[thisAnimation].time > 2.5f && !openedDoor)
			{
				if(!startedOpening)
				{
					closetAnimation.Play("PleaseDontCrash");
					startedOpening = true;
				}
				
				// Stopping the door clip once its time passes 2 seconds limits the closet door to
				// the opening part of that clip.
				if(closetAnimation.IsPlaying("PleaseDontCrash"))
				{
					if(closetAnimation["PleaseDontCrash"].time > 2f)
					{
						closetAnimation.Stop();
						openedDoor = true;
					}
				}
			}
			
			// Look at player and disable camera scripts
			if(animation[thisAnimation].time > 2.6f && !didLookAt)
			{
				GameObject mainCam = GameObject.FindGameObjectWithTag("MainCamera");
				// The camera controller is switched off first so it does not fight the turn
				// started on the next line.
				mainCam.GetComponent<CameraController>().enabled = false;
				StartCoroutine(TurnPlayerTowardWarden(mainCam.transform, 2f));
				didLookAt = true;
			}
			
			// Catch player and reset player position and stuff
			if(animation[thisAnimation].time > 14.5f && !didFade)
			{
				StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
				didFade = true;
			}
			
            yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Curtain check with no player found: detach, cross-fade over 0.9 seconds, hold the root after
	/// the half-way point, then re-child.
	/// </summary>
	public IEnumerator CheckCurtainsNoPlayer()
	{
		string thisAnimation = "CurtainsNoPlayer";
		makeAnimationParent();
		animation.CrossFade(thisAnimation, 0.9f);
		
		while(animation.IsPlaying(thisAnimation))
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			if(animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}

            yield return new WaitForEndOfFrame();
		}
		
		makeAnimationChild();
		
		runningRotationPositionFix = false;
	}
	
	/// <summary>
	/// Same detach, root-fix and re-child cycle as the curtain check, with a 0.5 second cross-fade.
	/// </summary>
	public IEnumerator CheckTableNoPlayerDirect()
	{
		string thisAnimation = "TableDirectNoPlayer_finalCopy";
		makeAnimationParent();
		animation.CrossFade(thisAnimation, 0.5f);
		
		while(animation.IsPlaying(thisAnimation))
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			if(animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}

            yield return new WaitForEndOfFrame();
		}
		
		makeAnimationChild();
		
		runningRotationPositionFix = false;
	}
	
	/// <summary>
	/// Table catch timeline in clip seconds: 3.0 hides every renderer on the Girl and stops the
	/// hiding minigame, 5.2 parents the main camera to the left hand, 7.0 releases it to world
	/// space at height 0.1, and 14.0 starts the fade-and-reload.
	/// </summary>
	public IEnumerator CheckTable()
	{
		bool catchPlayerStarted = false;
		bool childed = false;
		bool unChilded = false;
		bool didFade = false;
		
		string thisAnimation = "TableSyringe_finalCopy";
		animation.CrossFade(thisAnimation, 0.5f);
		
		SyringePartOne.GetComponent<MeshRenderer>().enabled = true;
		SyringePartTwo.GetComponent<MeshRenderer>().enabled = true;
		
		eyeControler.lookAtTarget = GameObject.FindGameObjectWithTag("MainCamera").transform;
		
		while(animation.IsPlaying(thisAnimation))
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			// Hide the player and stop the hiding minigame
			if(animation[thisAnimation].time > 3.00f && !catchPlayerStarted)
			{
				// The Girl is hidden from the camera by disabling her skinned mesh and every child
				// MeshRenderer.
				GameObject.FindGameObjectWithTag("Girl").GetComponentInChildren<SkinnedMeshRenderer>().renderer.enabled = false;
				foreach(MeshRenderer R in GameObject.FindGameObjectWithTag("Girl").GetComponentsInChildren<MeshRenderer>())
				{
					R.renderer.enabled = false;
				}
				
				GameObject.FindGameObjectWithTag("Girl").GetComponentInChildren<HideController>().StopMiniGame();
				
				
				catchPlayerStarted = true;
			}
			
			// Parent player
			if(animation[thisAnimation].time > 5.2f && !childed)
			{
				GameObject.FindGameObjectWithTag("MainCamera").
					transform.parent = LeftHand.transform;
			
				childed = true;
			}
			
			// Unparent player
			if(animation[thisAnimation].time > 7f && !unChilded)
			{
				GameObject.FindGameObjectWithTag("MainCamera").transform.parent = null;
				Vector3 tmpVec = GameObject.FindGameObjectWithTag("MainCamera").transform.position;
				// Only height is forced to 0.1 in world space; x and z stay where the hand left
				// the camera.
				tmpVec.y = 0.1f;
				GameObject.FindGameObjectWithTag("MainCamera").transform.position = tmpVec;
				
				unChilded = true;
			}

			// Look at player
			if(animation[thisAnimation].time > 7f && unChilded)
			{
				GameObject mainCam = GameObject.FindGameObjectWithTag("MainCamera");
				mainCam.GetComponent<CameraController>().enabled = false;
				mainCam.transform.LookAt(theHead);
			}

			// Fade to black (also ensures camera doesn't parent with player)
			if(animation[thisAnimation].time > 14.00f && !didFade)
			{
				StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
				didFade = true;
			}

            yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Sofa check with no player: detach, play the clip with an optional head turn to one side,
	/// hold the root after the half-way point, then re-child.
	/// </summary>
	public IEnumerator CheckSofaNoPlayerDirect(bool rotate, float degrees, bool rotateLeft)
	{
		string thisAnimation = "SofaDirectNoPlayer_finalCopy";
		// Setting time before the cross-fade starts the clip 6 seconds in.
		animation[thisAnimation].time = 6f;
		makeAnimationParent();
		animation.CrossFade(thisAnimation, 0.5f);
		
		while(animation.IsPlaying(thisAnimation))
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			if(rotate && animation[thisAnimation].time > 4f &&  !DoHeadLookAt)
			{
				// TurnHead drives addedRotationToHead while DoHeadLookAt, set next, lets
				// LateUpdate apply it; the flag also stops this call from repeating.
				StartCoroutine(TurnHead(rotateLeft, degrees));
				DoHeadLookAt = true;
			}
			
			if(animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}

            yield return new WaitForEndOfFrame();
		}
		
		DoHeadLookAt = false;
		
		makeAnimationChild();
		
		runningRotationPositionFix = false;
	}
	
	/// <summary>
	/// Sofa catch timeline in clip seconds: 3.0 hides the Girl, stops the minigame and her
	/// animation, 9.8 parents the camera to the left hand, 12.5 moves it under the model, and 20.5
	/// starts the fade-and-reload.
	/// </summary>
	public IEnumerator CheckSofa()
	{
		bool catchPlayerStarted = false;
		bool childed = false;
		bool unChilded = false;
		bool didFade = false;
		
		string thisAnimation = "SofaSyringe_finalCopy";
		animation.CrossFade(thisAnimation, 0.5f);
		SyringePartOne.GetComponent<MeshRenderer>().enabled = true;
		SyringePartTwo.GetComponent<MeshRenderer>().enabled = true;
		
		GameObject mainCam = GameObject.FindGameObjectWithTag("MainCamera");
		
		eyeControler.lookAtTarget = GameObject.FindGameObjectWithTag("MainCamera").transform;
		
		while(animation.IsPlaying(thisAnimation))
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			if(animation[thisAnimation].time > 3.00f && !catchPlayerStarted)
			{
				GameObject theGirl = GameObject.FindGameObjectWithTag("Girl");
				theGirl.GetComponentInChildren<SkinnedMeshRenderer>().renderer.enabled = false;
				foreach(MeshRenderer R in theGirl.GetComponentsInChildren<MeshRenderer>())
				{
					R.renderer.enabled = false;
				}
				
				theGirl.GetComponentInChildren<HideController>().StopMiniGame();
				theGirl.animation.Stop();
				
				catchPlayerStarted = true;
			}
			
			// Parent player
			if(animation[thisAnimation].time > 9.8f && !childed)
			{
				mainCam.transform.parent = LeftHand.transform;
			
				childed = true;
			}

			// Unparent player
			if(animation[thisAnimation].time > 12.5f && !unChilded)
			{
				// Reparented to the model rather than to world space, so the fixed local offset
				// set below follows the warden.
				mainCam.transform.parent = this.gameObject.transform;
				
				Vector3 tmpVec = GameObject.FindGameObjectWithTag("MainCamera").transform.position;
				tmpVec.y = 0.1f;
				// Every component of tmpVec is overwritten, so the camera lands at local (0.2,
				// 0.1, -0.54) whatever its world position was.
				tmpVec.x = 0.2f;
				tmpVec.z = -0.54f;
				
				GameObject.FindGameObjectWithTag("MainCamera").transform.localPosition = tmpVec;
				
				unChilded = true;
			}
			
			// Look at player
			if(animation[thisAnimation].time > 12.5f && unChilded)
			{
				mainCam.GetComponent<CameraController>().enabled = false;
				// Passing the warden's forward as the up vector sets the camera's roll while it
				// looks at the head.
				mainCam.transform.LookAt(theHead, warden.transform.forward);
			}

			// Fade to black (also ensures camera doesn't parent with player)
			if(animation[thisAnimation].time > 20.5f && !didFade)
			{
				StartCoroutine(CatchThePlayer.FadeToBlackAndReload());
				didFade = true;
			}

            yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Arms OnStopPlay: records the clip to wait on and the clip to switch to, then raises the flag
	/// that Update polls.
	/// </summary>
	private void SetStopPlay(String thePlayingClip, String theClipToPlay, float weight, bool makeChild)
	{
		playingClip = thePlayingClip;
		clipToPlay = theClipToPlay;
		onStopPlayActive = true;
	}

	/// <summary>
	/// When the watched clip has stopped, cross-fades to the queued clip over 0.99 seconds and
	/// calls makeAnimationChild, so arming it must follow a makeAnimationParent.
	/// </summary>
	private void OnStopPlay()
	{
		if (!animation.IsPlaying(playingClip))
		{
			animation.CrossFade(clipToPlay, 0.99f);
			
			makeAnimationChild();

			onStopPlayActive = false;
		}
	}
	
	/// <summary>
	/// Same arming as SetStopPlay, with NormalMoveGroup as the clip to switch to.
	/// </summary>
	private void SetMoveCycleOnStop(string fromAnimation)
	{
		playingClip = fromAnimation;
		clipToPlay = NormalMoveGroup;
		onStopPlayActive = true;

	}
	
	private void SetMoveCycleOnStop(string fromAnimation, float blendWeight, bool makeChild)
	{
		playingClip = fromAnimation;
		clipToPlay = NormalMoveGroup;
		onStopPlayActive = true;
	}
	
	/// <summary>
	/// Needs a parent; for example, a snapshot of (2, 0, 5) with SetWardenpos later set to (0, 0,
	/// 1) makes DoWardenMovement place the parent at (2, 0, 6).
	/// </summary>
	private void StartWardenMovement()
	{
		SetWardenpos = Vector3.zero;
		doWardenMovement = true;
		originalWardenPos = this.transform.parent.position;
	}
	
	private void DoWardenMovement()
	{
		transform.parent.position = originalWardenPos + SetWardenpos;
	}
	
	/// <summary>
	/// Swaps the hierarchy so the body clip can move the model freely and the warden follows the
	/// Pelvis bone. The guard refuses a second call while the model is already detached, and each
	/// call must be matched by one makeAnimationChild.
	/// </summary>
	public void makeAnimationParent()
	{
		if(DMSOAP)
		{
			deactivateMovingScripts();
		}

		if(transform.parent != warden.transform)
		{
			Debug.LogError("[" + Time.frameCount + "] MakeAnimationParent called twice!", this);
			return;
		}

		warden = transform.parent.gameObject;
		
		// Captured before detaching, while the values are still relative to the warden, for
		// TransRot and ResetPositionAfterAnimationMoves.
		animationLocalPos = this.transform.localPosition;
		animationLocalRot = this.transform.localRotation;
		
		GameObject wardenObject = transform.parent.gameObject;
		
		// Detach the model first, then hang the warden under Pelvis.
		transform.parent = null;
		wardenObject.transform.parent = Pelvis;
	}
	
	/// <summary>
	/// Reverses makeAnimationParent: the warden goes back to the scene root, then the model goes
	/// back under it, and the recorded AI scripts are re-enabled.
	/// </summary>
	public void makeAnimationChild()
	{
		warden.transform.parent = null;
		this.transform.parent = warden.transform;
		
		if(DMSOAP)
		{
			activateMovingScripts();
		}
	}
	
	/// <summary>
	/// Restores the saved local pose on one exact frame. For example, currentFrame 100 with
	/// numberFrames 3 restores on frame 103, and the loop ends when the frame count reaches 104.
	/// </summary>
	public IEnumerator TransRot(int currentFrame, int numberFrames)
	{
		
		while(Time.frameCount < currentFrame + numberFrames + 1)
		{
			if(Time.frameCount == currentFrame + numberFrames)
			{
				this.transform.localRotation = animationLocalRot;
				this.transform.localPosition = animationLocalPos;
			}
			
            yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Directly resets position, only use where needed for specific events
	/// </summary>
	public void ResetPositionAfterAnimationMoves()
	{
		this.transform.localRotation = animationLocalRot;
		this.transform.localPosition = animationLocalPos;
	}
	
	/// <summary>
	/// Parents girl to target game object, needed for animation sync
	/// </summary>
	/// <param name="parentToSet">Parent to set.</param>
	public void MakePlayerChildOf(GameObject parentToSet)
	{
		GameObject.FindGameObjectWithTag("Girl").transform.parent = parentToSet.transform;
	}
	
	/// <summary>
	/// Unparents player.
	/// </summary>
	public void MakePlayerNonChild()
	{
		GameObject.FindGameObjectWithTag("Girl").transform.parent = null;
	}
	
	/// <summary>
	/// Swings the head offset out to degrees and back at 30 degrees per second, with a 0.5 second
	/// hold at the far end; 45 degrees takes about 1.5 seconds out, 0.5 held and 1.5 back. The neck
	/// offset is zeroed and left alone.
	/// </summary>
	public IEnumerator TurnHead(bool turnLeft, float degrees)
	{
		addedRotationToHead = Vector3.zero;
		addedRotationToNeck = Vector3.zero;
		
		int rotSpeed = 30;
		
		if(turnLeft)
		{
			while(this.addedRotationToHead.x < degrees)
			{
				addedRotationToHead.x = addedRotationToHead.x + (Time.deltaTime * rotSpeed);
				yield return new WaitForEndOfFrame();
			}
			
			yield return new WaitForSeconds(0.5f);
			
			while(this.addedRotationToHead.x > 0)
			{
				addedRotationToHead.x = addedRotationToHead.x - (Time.deltaTime * rotSpeed);
				yield return new WaitForEndOfFrame();
			}
			
			addedRotationToHead = Vector3.zero;
		}
		else
		{
			while(this.addedRotationToHead.x > (-degrees))
			{
				addedRotationToHead.x = addedRotationToHead.x - (Time.deltaTime * rotSpeed);
				yield return new WaitForEndOfFrame();
			}
			
			yield return new WaitForSeconds(0.5f);
			
			while(this.addedRotationToHead.x < 0)
			{
				addedRotationToHead.x = addedRotationToHead.x + (Time.deltaTime * rotSpeed);
				yield return new WaitForEndOfFrame();
			}
			
			addedRotationToHead = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Head moves at 30 degrees per second and neck at 15, so the neck reaches about half the head
	/// angle; the matching Stopt coroutine runs until the head offset returns to 0.
	/// </summary>
	public IEnumerator StartHeadTurnLeft(float degrees)
	{
		int rotSpeed = 30;
		
		while(this.addedRotationToHead.x < degrees)
		{
			addedRotationToNeck.x = addedRotationToNeck.x + (Time.deltaTime * rotSpeed / 2);
			addedRotationToHead.x = addedRotationToHead.x + (Time.deltaTime * rotSpeed);
			yield return new WaitForEndOfFrame();
		}
	}
	
	public IEnumerator StoptHeadTurnLeft(float degrees)
	{
		int rotSpeed = 30;
		
		while(this.addedRotationToHead.x > 0)
		{
			addedRotationToNeck.x = addedRotationToNeck.x - (Time.deltaTime * rotSpeed / 2);
			addedRotationToHead.x = addedRotationToHead.x - (Time.deltaTime * rotSpeed);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Mirror of the left turn with negative angles; StoptHeadTurnRight climbs back until the head
	/// offset reaches 0.
	/// </summary>
	public IEnumerator StartHeadTurnRight(float degrees)
	{
		int rotSpeed = 30;
		
		while(this.addedRotationToHead.x > -degrees)
		{
			addedRotationToNeck.x = addedRotationToNeck.x - (Time.deltaTime * rotSpeed / 2);
			addedRotationToHead.x = addedRotationToHead.x - (Time.deltaTime * rotSpeed);
			yield return new WaitForEndOfFrame();
		}
	}
	
	public IEnumerator StoptHeadTurnRight(float degrees)
	{
		int rotSpeed = 30;
		
		while(this.addedRotationToHead.x < 0)
		{
			addedRotationToNeck.x = addedRotationToNeck.x + (Time.deltaTime * rotSpeed / 2);
			addedRotationToHead.x = addedRotationToHead.x + (Time.deltaTime * rotSpeed);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Head-only search clip on layer 20 with zeroed offsets, so LateUpdate adds nothing unless
	/// another coroutine changes them. The warden sound plays once at 2 seconds and once at 5
	/// seconds of clip time.
	/// </summary>
	public IEnumerator HeadSearchLeftRight()
	{
		bool soundOne = false;
		bool soundTwo = false;
		
		string thisAnimation = "HeadLeftRight_copy";
		
		animation.CrossFade(thisAnimation, 0.2f);
		
		addedRotationToHead = Vector3.zero;
		addedRotationToNeck = Vector3.zero;

		DoHeadLookAt = true;
		
		while(animation.IsPlaying(thisAnimation))
		{
			// First sound
			if(animation[thisAnimation].time > 2.00f && !soundOne)
			{
				Debug.Log("Animation is playing sound");
				warden.GetComponent<WardenSounds>().AlwaysPlayWardenSound();

				soundOne = true;
			}
			
			// Second sound
			if(animation[thisAnimation].time > 5.0f && !soundTwo)
			{
				Debug.Log("Animation is playing sound");
				warden.GetComponent<WardenSounds>().AlwaysPlayWardenSound();
				
				soundTwo = true;
			}
			
            yield return new WaitForEndOfFrame();
		}
		
		DoHeadLookAt = false;
	}
	
	// Dirty variant of animation if the warden is not at the right position to turn 180
	public IEnumerator WardenAlertWhileStanding(Vector3 wardenForward, Vector3 soundDirection)
	{
		// Inverted animation refers to the "turn warden 180" special animation
		// The other methods are face the current direction and animate the warden towards the light source !
		
		string thisAnimation = string.Empty;
		
		// Both vectors are flattened so the angle is measured in the horizontal plane only.
		Vector3 fw = wardenForward; fw.y = 0;
		Vector3 sd = soundDirection; sd.y = 0;
		
		float angle = Vector3.Angle(fw, sd);
				
		// Example: forward (0,0,1) and sound (-1,0,0) give a cross product y of -1, which counts
		// as left, and an angle of 90 selects Alert90Left.
		bool isLeft = (Vector3.Cross(fw, sd).y < 0);
		
		bool invertParenting = false;
		
		// Determine the correct animation to play:
		if(angle < 60)
		{
			if(isLeft)
			{
				thisAnimation = "Alert45Left";
			}
			else
			{
				thisAnimation = "Alert45Right";
			}
		}
		
		else if(angle > 60 && angle < 130)
		{
			if(isLeft)
			{
				thisAnimation = "Alert90Left";
			}
			else
			{
				thisAnimation = "Alert90Right";
			}
		}
		
		else
		{
			thisAnimation = "Alert180";
			invertParenting = true;
		}
		
		if(invertParenting)
		{
			makeAnimationParent();
		}

		animation.CrossFade(thisAnimation, 0.2f);
		
		// Only for Alert180
		if(!invertParenting)
		{
			// The additive neck alerts are not waited out: the coroutine returns after 2 seconds
			// of clip time, or earlier if the clip stops, leaving the clip to finish on its own.
			while(animation[thisAnimation].time < 2f && animation.IsPlaying(thisAnimation))
			{
                yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			while(animation.IsPlaying(thisAnimation))
			{
				if(invertParenting)
				{
					animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
				}
				
				if(invertParenting && animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
				{
					fixInitialRotation = warden.transform.rotation.eulerAngles.y;
					fixInitialPosition = warden.transform.position;
					runningRotationPositionFix = true;
				}

                yield return new WaitForEndOfFrame();
			}
		}
		
		if(invertParenting)
		{
			makeAnimationChild();
			runningRotationPositionFix = false;
		}
	}
	
	
	/// <summary>
	/// Same wait-for-done pattern as RotateTowardDoor, always using the warden's AIGoToTransform.
	/// </summary>
	public IEnumerator MoveToPointBeforeSearch(Transform movePoint)
	{
		warden.GetComponent<AIGoToTransform>().enabled = true;
		warden.GetComponent<AIGoToTransform>().Reset();
		warden.GetComponent<AIGoToTransform>().target = movePoint;
		
		while(!warden.GetComponent<AIGoToTransform>().done)
		{
            yield return new WaitForEndOfFrame();
		}
		
		warden.GetComponent<AIGoToTransform>().enabled = false;
	}
	
	
	/// <summary>
	/// Ends as soon as the run clip reaches full weight; MotionGroup1 keeps the last complement
	/// written before that frame.
	/// </summary>
	public IEnumerator StartRunning()
	{
		string thisAnimation = "WardenRun2_copy";
		
		animation.CrossFade(thisAnimation, 0.2f);
		
		while(animation[thisAnimation].weight < 1f)
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
            yield return new WaitForEndOfFrame();
		}
	}
	
	public IEnumerator StopRunning()
	{
		string thisAnimation = "WardenRun2_copy";
		
		// Blend to weight 0 over 0.2 seconds; the do-while writes the complement at least once
		// before checking.
		animation.Blend(thisAnimation, 0, 0.2f);
		
		do
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
            yield return new WaitForEndOfFrame();
		}while(animation[thisAnimation].weight < 1f && animation[thisAnimation].weight > 0f);
		
		// The base movement group is put back to full weight and the run clip is stopped once the
		// blend has reached 0 or 1.
		animation["MotionGroup1"].weight = 1;
		animation.Stop(thisAnimation);
	}
	
	/// <summary>
	/// With thisAnimation fixed to Alert45Left the Alert180 branches are not taken; patrol is
	/// paused only while the clip plays.
	/// </summary>
	public IEnumerator TestHeadSurprise()
	{
		string thisAnimation = "Alert45Left";
		
		// Pause patrol
		warden.GetComponent<AIPatrol>().enabled = false;
		
		if(thisAnimation == "Alert180")
		{
			makeAnimationParent();
		}
		
		animation.CrossFade(thisAnimation, 0.2f);
		
		while(animation.IsPlaying(thisAnimation))
		{
			animation["MotionGroup1"].weight = 1 - animation[thisAnimation].weight;
			
			if(thisAnimation == "Alert180" && animation[thisAnimation].weight < 1f && !runningRotationPositionFix && animation[thisAnimation].time > animation[thisAnimation].length / 2f)
			{
				fixInitialRotation = warden.transform.rotation.eulerAngles.y;
				fixInitialPosition = warden.transform.position;
				runningRotationPositionFix = true;
			}
			
            yield return new WaitForEndOfFrame();
		}
		
		if(thisAnimation == "Alert180")
		{
			makeAnimationChild();
			runningRotationPositionFix = false;
		}
		
		// Resume patrol
		warden.GetComponent<AIPatrol>().enabled = true;
	}
	
	public IEnumerator RunDoorInteract(DoorHandle doorHandle, bool invertDoor, bool onlyCloseDoor, LightSwitch lightSwitch)
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		
		// Collisions between the player and the warden are ignored for the whole run and turned
		// back on at the end.
		UnityEngine.Physics.IgnoreCollision(player.collider, transform.parent.collider);
		
		string thisAnimation = "WardenRunDoor";
		
		// Running
		warden.GetComponent<AIMoveAlongCurrentPath>().enabled = true;
		
		AIGoto aiGoto = warden.GetComponent<AIGoto>();
		// roomIsTarget is cleared for the run and restored to its earlier value afterwards.
		bool roomWasTarget = aiGoto.roomIsTarget;
		aiGoto.roomIsTarget = false;
		
		// Delay during door
		yield return new WaitForSeconds(0.6f);

		animation.CrossFade(thisAnimation, 0.2f);
		
		// Turn on the lights
		if(lightSwitch != null && lightSwitch.isLit == false)
		{
			lightSwitch.OnPlayerInteract();
		}
		
		if(!onlyCloseDoor)
		{
			if(invertDoor)
			{
				doorHandle.doorAnim.Play("DoorInvertedOpen");
			}
			else
			{
				doorHandle.doorAnim.Play("DoorFastOpen");
			}
		}
		else
		{
			// Close-only runs jump the door clip to half its length and play from there, so only
			// the second half plays; for a 2 second clip playback starts at 1 second.
			yield return new WaitForSeconds(0.2f); // Must sync with animation for it to work well
			doorHandle.doorAnim["DoorFastOpen"].time = doorHandle.doorAnim["DoorFastOpen"].length / 2;
			doorHandle.doorAnim.Play("DoorFastOpen");
		}
		
		while(animation.IsPlaying(thisAnimation))
		{
			if(!doorHandle.doorAnim.IsPlaying("DoorInvertedOpen"))
			{
			}
			
            yield return new WaitForEndOfFrame();
		}
		
		// Dont run anymore
		warden.GetComponent<AIMoveAlongCurrentPath>().enabled = false;
		aiGoto.roomIsTarget = roomWasTarget;
		
		UnityEngine.Physics.IgnoreCollision(player.collider, transform.parent.collider, false);
	}
	
	
	public void DoPlayDoorOpeningSound()
	{
		playDoorOpeningSound = true;
	}
	
	public void DoPlayDoorClosingSound()
	{
		playDoorClosingSound = true;
	}
	
	public void DoToggleLight()
	{
		toggleLight = true;
	}
	
	/// <summary>
	/// Disables and records only the scripts that are enabled now, so a second call records nothing
	/// new.
	/// </summary>
	public void deactivateMovingScripts()
	{
		foreach(MonoBehaviour script in aiMoveScripts)
		{
			if(script.enabled == true)
			{
				Debug.Log("IMPORTANT: Script " + script + " is enabled during parental animation and has been disabled during the process", warden.gameObject);
				script.enabled = false;
				scriptsToEnable.Add(script);
			}
		}
	}
	
	/// <summary>
	/// Re-enables exactly the recorded scripts. A listed script that is already enabled at this
	/// point logs a message and calls Debug.Break, which pauses the editor, and the record is
	/// cleared at the end.
	/// </summary>
	private void activateMovingScripts()
	{
		foreach(MonoBehaviour script in aiMoveScripts)
		{
			if(scriptsToEnable.Contains(script))
			{
				if(!script.enabled)
				{
					script.enabled = true;
				}
				else
				{
					Debug.Break();
					Debug.Log("IMPORTANT: script " + script + "was enabled during animation parenting !");
				}
			}
			else
			{
				if(script.enabled == true)
				{
					Debug.Break();
					Debug.Log("IMPORTANT: script " + script + "was enabled during animation parenting !");
				}
			}
		}
		
		scriptsToEnable.Clear();
	}
	
	/// <summary>
	/// Turns the given transform on the horizontal plane toward the warden at
	/// WalkRotationSpeedModified times speed per second, then zeroes pitch and roll. It loops for
	/// as long as this component is enabled.
	/// </summary>
	private IEnumerator TurnPlayerTowardWarden(Transform player, float speed)
	{
		while(enabled)
		{
			Vector3 dir = new Vector3(warden.transform.position.x, 0, warden.transform.position.z) - new Vector3(player.position.x, 0, player.position.z);
			player.rotation = Quaternion.Slerp(player.rotation, Quaternion.LookRotation(dir),
				GlobalAIMovementParameters.Instance.WalkRotationSpeedModified*Time.deltaTime*speed);		
			
			player.eulerAngles = new Vector3(0,player.eulerAngles.y,0);
            yield return new WaitForEndOfFrame();
		}
	}
}
