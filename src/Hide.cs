using System.Collections.Generic;
using UnityEngine;

//This script is added to the player, it handles everything the hiding system for the player.
//What it does is, first off it moves the gameobject (This) so that hispar transform is at the same position as its hidingspot
//Then it rotates this too its supposed rotation, next it changes to the hiding cameraMode
//after all that it plays the animation for hiding in the hidingspot, once thats done the player is hidden
//finally once the player comes out of hiding (Calls the disable function) the player turns to the side again and we play the animation for that
//then reset the camreaMode and root again as it was before
public class Hide : MonoBehaviour
{
	//The cameraMoveSpeed - how fast the camera goes back to where it was
	public float cameraMoveSpeed = 5;
	
	//Booleans  used to determine the state of the game regarding if its moving or hiding or not
	
	//isMoving = if we are currently in the process of hiding (So either moving to/ from the hidingspot, it doesnt stop when the player is hidden)
	//hidden = if the player is hiding
	[HideInInspector]
	public bool isMoving, hidden;

	//donePos = when we are done moving to a position
	//doneRot = when we are done rotating to a rotation
	public bool donePos, doneRot;

	//doneCamRot - when we are done rotation the camera
	//playedAnimation - when we have played the start animation one time 
	private bool doneCamRot, playedAnimation;
	
	//How fast we are moving and rotating
	private float speed, rotationSpeed;
	
	//Variables so that we can rotate the camera
	public Quaternion startCamRotation;
	
	//The current target and its script, which holds the speeds and animations for that position
	private Transform target;
	/// <summary>
	/// Holds the speeds and the enter and exit animations of the point being approached; the last
	/// point made current is the one whose animations play on entering and exiting.
	/// </summary>
	private Target tscript;
	
	//The point we are currently trying to rotate to or move to
	private Vector3 targetPosition = Vector3.zero;
	
	//The list of target we are going to hit. The player has predefined points he needs to hit in order to get into the hiding spot, this is so that its a smooth movement
	private LinkedList<Transform> targetPoints;
	
	/* Animation holders */
	private Transform child;
	//So we can move the child outside of the root controller, without messing up the hispar's position
	private Vector3 originalChildPosition;
	/// <summary>
	/// Bone the player transform is parented to while hidden, so the hiding animation carries the
	/// player along with it.
	/// </summary>
	private Transform root;
	private PlayerAnimationHandler playerAnimations;

	/* The script of the current target */
	public Target Tscript{ get { return tscript;}}

	private CameraController camController;
	private CharacterMotor characterMotor;
	private InputController input;
	
	/// <summary>
	/// Every lookup here is by tag, child name or Camera.main, so a scene without an object tagged
	/// "Girl" holding a "Root_Control" child fails on the first hide.
	/// </summary>
	void Start ()
	{
		// Captured once at start; each hide eases the camera back toward this local rotation
		// before anything else happens.
		startCamRotation = Camera.main.transform.localRotation;
		targetPoints = new LinkedList<Transform>();
		child = GameObject.FindGameObjectWithTag("Girl").transform;
		originalChildPosition = child.localPosition;
		root = child.FindChild("Root_Control");
		playerAnimations = child.GetComponent<PlayerAnimationHandler>();
		camController = Camera.main.GetComponent<CameraController>();
		characterMotor = GetComponent<CharacterMotor>();
		input = GetComponent<InputController>();
	}
	

	void Update()
	{
		//If the player starts to move try to rotate and move towards its position
		if (isMoving)
		{
			
			// doneCamRot latches after the first frame the angle reaches zero, so the camera is
			// eased back only once per phase until it is cleared again.
			if(Quaternion.Angle(Camera.main.transform.localRotation, startCamRotation) > 0 && !doneCamRot)
				Camera.main.transform.localRotation = Quaternion.Slerp(Camera.main.transform.localRotation, startCamRotation, Time.deltaTime*cameraMoveSpeed);
			else
				doneCamRot=true;

			// The same isMoving flag drives both directions: while not hidden the player walks the
			// waypoint chain in, and while hidden the exit sequence runs.
			if (!hidden)
			{
				//Move towards the position
				if (Vector3.Distance(transform.position, targetPosition) > 0.001 && !donePos)
					transform.position = Vector3.MoveTowards(transform.position,targetPosition,Time.deltaTime*speed);
				else
					donePos = true;
				
				//Rotate towards the rotation
				if(Quaternion.Angle(transform.rotation,target.rotation) > 0 && !doneRot)
				    transform.rotation = Quaternion.RotateTowards(transform.rotation,target.rotation,Time.deltaTime*rotationSpeed);
				else
					doneRot = true;

				//if we are done moving and have targetpoints left to go, set the next target (We have to go over each and every one)

				if (donePos && targetPoints.Count > 0)
				{
					// A new point is taken as soon as the position is reached, even if rotation is
					// unfinished; MakeTarget clears doneRot, so turning continues toward the new
					// point.
					MakeTarget();
				}

				//If we are completely done moving
				else if(targetPoints.Count == 0 && donePos && doneRot)
				{
					//Call the endmove function
					EnteredHiding();
					
				}
				
			}
			else
			{
				// Runs every frame during the exit; it starts the exit animation once and finishes
				// only when that animation has stopped playing.
				ExitHiding();
			}
		}
	}
	/* Function for exiting the hiding spot */
	private void ExitHiding()
	{
		// playedAnimation keeps the exit animation from restarting on every frame of the exit.
		if(hidden && !playedAnimation)
		{
			//reset the angles for a smooth transition
			camController.ResetAngles();
			
			//Then play the animation
			playerAnimations.PlayAnimation(tscript.ExitAnimation);
			playedAnimation = true;
			camController.enabled = false;
			// Set again here so Update keeps calling this method until the animation ends.
			isMoving = true;
		}
		
		//If the animation is done playing
		if (!playerAnimations.IsAnimationPlaying(tscript.ExitAnimation.ToString()) && playedAnimation)
		{
			//Set back to normal statements
			PlayerState.Instance.currentState = PlayerState.State.normal;

			//Allow control of the camera
			camController.enabled = true;
			camController.axes = CameraController.RotationAxes.MouseY;
			// The camera's start rotation is reset before the hidden flag clears, so control
			// resumes from the current view without a snap.
			camController.SetAsStartRotation();
			camController.ResetAngles();

			characterMotor.enabled = true;
			characterMotor.canControl = true;
			/*hidden is an state which is true or false depending on if we are hiding or not, 
			This is used so that we enter the first part of the if statement: [if(Quaternion.Angle(transform.rotation,target.rotation) > 0 ||  Vector3.Distance(transform.position, target.position) > 0 )]
			and move towards our hiding spot
			Setting it back to false, changes the state so that we use the second part of the if statement when the player has finished moving and set the playermovement back to its original state
			
			isMoving is the first to become active of the two, this happens the moment the player press the hide button, we now move and rotate towards are hiding spot.
			This state is set back to false once we are done moving and have finished playing the animation for hiding (The animation for turning back around*/
			hidden = false;
			playedAnimation = false;
			isMoving = false;
			
			//Reset the parent of anything that was moved once we started hiding
			transform.parent = null;
			// Undoes the parenting from EnteredHiding: the player is detached from the root bone
			// and the model is put back under the player at its original offset.
			child.transform.parent = transform;
			child.localPosition = originalChildPosition;
			// The root bone is unparented while the model's forward is aligned with the player's,
			// then reattached, so the turn is applied without moving the root bone.
			root.parent = null;
			//Set the forward of the player (hopefully this doesnt fuck shit up, there was a problem with not being to instantiate the player around 0,0,0 because of a resetted animation), all animation issues that comes out of the way
			child.forward = transform.forward;
			root.parent = child;
			// These three collision pairs mirror the ones switched off while entering and while
			// hidden; all three must be restored here or the player passes through obstacles after
			// hiding.
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Obstacles"),LayerMask.NameToLayer("Player"), false);
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Interactable"),LayerMask.NameToLayer("Player"), false);
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"),LayerMask.NameToLayer("AIWardens"), false);
			//Reset for other movements (This is all boolean state modifiers
			
			Reset();
		}
		
	}

	/// <summary>
	/// Runs each frame once the waypoint chain is done: the first call starts the enter animation
	/// and reparents, and later calls wait for that animation to finish.
	/// </summary>
	private void EnteredHiding()
	{
		//Same as above, we dont want to play the animations more than 1 time resulting in clipping animations
		if(!playedAnimation)
		{
			//Set our currentState as idle
			PlayerState.Instance.currentMovement = PlayerState.MovementState.idle;

			// Uses the enter animation of the last point reached, which is the end of the chain.
			playerAnimations.PlayAnimation(tscript.EnterAnimation);
			playedAnimation = true;
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Obstacles"),LayerMask.NameToLayer("Player"), true);
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Interactable"),LayerMask.NameToLayer("Player"), true);
			/*Set the parents of our child, so that we still move and rotate BUT the Important thing here is that we set the child.parent as null,
            So that we lose all of the movement we had before*/
			
			camController.enabled = false;
			// Movement control is switched off before reparenting, so the motor cannot move the
			// player while it hangs from the animated root.
			characterMotor.enabled = false;
			characterMotor.canControl = false;

			// The model is detached and the player is hung from its root bone, so the animation
			// moves the player while the model loses any movement it had before.
			child.transform.parent = null;
			transform.parent = root;
		}
		
		//Same as earlier only with the first animation clips
		if(child.animation[tscript.EnterAnimation.ToString()].time > child.animation[tscript.EnterAnimation.ToString()].length && playedAnimation)
		{
			// Completion is seen only when time passes length; this suits a clip that does not
			// wrap, otherwise the check may never be met.
			camController.enabled = true;
			camController.SetAsStartRotation();
			camController.ResetAngles();
			// While hidden the camera rotates on its own without turning the body, within the
			// angles set by HideController.
			camController.axes = CameraController.RotationAxes.CamOnly;
			//Same as above, we are done moving therefore we are set back to false
			isMoving = false;
			playedAnimation=false;
			// hidden set with isMoving cleared leaves Update idle until StartMovement is called
			// again.
			hidden = true;
			doneCamRot = false;

			//We are ignoring collision between specified layers here
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"),LayerMask.NameToLayer("AIWardens"), true);
			
		}
	}

	/* Reset all our boolean states once we are done */
	private void Reset()
	{
		// Clears the per-point latches; called for each new waypoint and after the exit.
		doneRot = false;
		donePos = false;
		doneCamRot = false;
	}
	
	/* Function called when the player press the hide button */
	public void StartMovement()
	{
		//Make sure we cant do the movement until the animation has been played 1 time (Look 1 line below)
		//isMoving is set back to false once the animation is done, then again when the player has hidden and is ready to exit
		//hidden is an state which is true or false depending on if we are hiding or not, This is used so that we enter the first part of the if statement: [if(Quaternion.Angle(transform.rotation,target.rotation) > 0 ||  Vector3.Distance(transform.position, target.position) > 0 )]
		//and move towards our hiding spot... Setting it back to false, changes the state so that we use the second part of the if statement when the player has finished moving and set the playermovement back to its original state
		//isMoving is the first to become active of the two, this happens the moment the player press the hide button, we now move and rotate towards are hiding spot.
		//This state is set back to false once we are done moving and have finished playing the animation for hiding (The animation for turning back around
		if (!hidden)
		{
			// Entering: camera and motor control are turned off so only Update moves the player
			// along the waypoints.
			isMoving = true;

			//Stop control of the camera
			Camera.main.GetComponent<CameraController>().enabled = false;

			GetComponent<CharacterMotor>().enabled = false;
			PlayerState.Instance.currentMovement = PlayerState.MovementState.run;
		}
		
		else
		{
			// While hidden only isMoving is set, which makes Update run ExitHiding.
			isMoving = true;
		}

	}

	/// <summary>
	/// Pops the front of the waypoint queue and makes it the current target; the caller must ensure
	/// the queue is not empty.
	/// </summary>
	private void MakeTarget()
	{
		//Make the next target we have to moveTowards with the specified variables residing in the next target script
		target = targetPoints.First.Value;
		//Remove it so we dont reproduce the same position over and over again
		targetPoints.RemoveFirst();
		//Get the target script, To get the animations and speed we are going to release at a certain position
		tscript = target.gameObject.GetComponent<Target>();

		//Set the speed and rotationspeed multiplier depending on what the target has dictated should be
		speed = tscript.speed;
		rotationSpeed = tscript.rotationSpeed;
		
		// The height is replaced with the player's own, so the walk stays level. E.g. a point at y
		// 1.2 while the player is at 0.05 is approached at 0.05.
		targetPosition = target.position;
		//Make sure that we dont fly up, we have to stay on the groundLevel so we keep its Y position
		targetPosition.y = transform.position.y;
		

		Reset();
	}

	//Function for creating our targetpoints
	public void StartAssigningTargets(Transform currentTarget)
	{
		// The queue is rebuilt from the given point each time a hide starts, and the given point
		// is always made current first.
		targetPoints.Clear();
		targetPoints.AddLast(currentTarget);
		
		// Follows nextTarget links; a chain that loops back on itself would recurse without end.
		AssignTargets(currentTarget.GetComponent<Target>().nextTarget);
			
		MakeTarget();
	}

	//recursive function, for making the chain of targets we need to move along when the animation is over
	//uses the scripts since each script holds a variable with the next position we need to go towards
	public void AssignTargets(Transform currentTarget)
	{
		
		// A null nextTarget ends the chain.
		if(currentTarget != null)
		{
			targetPoints.AddLast(currentTarget);
			
			//we are assigning a transform, there is no point in animating this position since we have already passed it (This is its only use unless the next Target does not refer to this one)
			Target tScript = currentTarget.GetComponent<Target>();
			// Recursion depth equals the chain length.
			AssignTargets(tScript.nextTarget);

		}
		
		
		
	}
}
