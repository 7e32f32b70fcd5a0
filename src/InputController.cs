using UnityEngine;

/// <summary>
/// Drives the CharacterMotor from the axes and picks the movement state shown to the rest of the
/// game.
/// </summary>
[RequireComponent(typeof(CharacterMotor))]
[RequireComponent(typeof(RunController))]
[AddComponentMenu("Character/Input Controller")]
public class InputController : MonoBehaviour {
	
	private CharacterMotor motor;
	private CharacterController controller;
	private LeanToTheSide leanToTheSide;
	private Hide hide;

	//For animation purposes, we need to be able to modify the inputs being pressed
	public float AnimationMoveFB;
	public float AnimationMoveLR;

    public bool ShowCursor;

    //Keeps the player from going above a set height
    public bool lockYPosition = true;

	/// <summary>
	/// Upper bound on height applied in LateUpdate; the player can go lower but never above it.
	/// </summary>
	public float playerYLockedPosition = 0.048f;
	
    void Awake() {
		motor = GetComponent<CharacterMotor>();
		controller = GetComponent<CharacterController>();
		leanToTheSide = GetComponent<LeanToTheSide>();
		hide = GetComponent<Hide>();
	}

	
	void Update () {

        if (!ShowCursor)
        {
			// Lock cursor
			Screen.lockCursor = true;
        }
        else
        {
            // Disable cursor
			Screen.lockCursor = false;
			Screen.showCursor = true;
        }
			
			Vector3 directionVector = new Vector3(Input.GetAxis("Horizontal"),0, Input.GetAxis("Vertical"));
			Vector3 rotationVector = new Vector3(0,Input.GetAxis("Mouse X"),0);
			//Horizontal
			float newInputHorizontal = directionVector.x + AnimationMoveLR;
			newInputHorizontal = Mathf.Clamp(newInputHorizontal, -1, 1);
			directionVector.x = newInputHorizontal;
			
			//Vertical
			float newInputVertical = directionVector.z + AnimationMoveFB;
			newInputVertical = Mathf.Clamp(newInputVertical, -1, 1);
			directionVector.z = newInputVertical;
			
			if (directionVector != Vector3.zero) {
				// Get the length of the directon vector and then normalize it
				// Dividing by the length is cheaper than normalizing when we already have the length anyway
				var directionLength = directionVector.magnitude;
				// Normalizes, then the squared length gives finer control near zero. E.g. length
				// 0.5 becomes 0.25.
				directionVector = directionVector / directionLength;
				
				// Make sure the length is no bigger than 1
				directionLength = Mathf.Min(1, directionLength);
				
				// Make the input vector more sensitive towards the extremes and less sensitive in the middle
				// This makes it easier to control slow speeds when using analog sticks
				directionLength = directionLength * directionLength;
				
				// Multiply the normalized direction vector by the modified length
				directionVector = directionVector * directionLength;
			}
			
			// Apply the direction to the CharacterMotor
				motor.inputMoveDirection = transform.rotation * directionVector;
			
			motor.inputJump = false;

				motor.rotationDirection = rotationVector;
		
			//Determine the state of the player depending on the input and controller
			if(directionVector.magnitude > 0)
			{
			// While hidden the state is left untouched, so whatever the hiding code set stays in
			// effect.
			if (!hide.hidden)
			{
				//Is the player pushing the sneak button (Should the player move slower, and sneak around for every noise there is?)
				if (Input.GetButton("Sneak"))
				{
					PlayerState.Instance.currentMovement = PlayerState.MovementState.sneak;
				}

				//If movement was not sneak, then try running, BUT the player cannot run in his death state/ The player has to be able to run state must be able to, (Depends on the location)
				else if (Input.GetButton("Run") &&  motor.movement.canrun)
				{
						// Run is reported only once the controller actually moves faster than 1;
						// before that holding run counts as walking.
						if (controller.velocity.magnitude > 1)
						{
							PlayerState.Instance.currentMovement = PlayerState.MovementState.run;
						}
						//If not player not running, walk
						else
						{
							PlayerState.Instance.currentMovement = PlayerState.MovementState.walk;
						}
					
				}
				else
				{
					PlayerState.Instance.currentMovement = PlayerState.MovementState.walk;
				}
			}
			}
			//If we are idle, then idle
			else{
				PlayerState.Instance.currentMovement = PlayerState.MovementState.idle;
			}
	}
	
	void LateUpdate()
	{
		if (lockYPosition)
		{
			if (gameObject.transform.position.y > playerYLockedPosition)
			{
				// Done in LateUpdate so the clamp applies after the motor has moved the player
				// this frame.
				gameObject.transform.position = new Vector3(gameObject.transform.position.x, playerYLockedPosition, gameObject.transform.position.z);
			}
		}
	}
}
