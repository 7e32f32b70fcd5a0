// Stand-in for the CharacterMotor script of Unity's Standard Assets (Character Controllers), in
// the form this project modified it (movement.canrun). Written from its callers in src/ (mainly
// InputController, which feeds it, and RunController, Hide, SoundSwitcher, FinalCutscene,
// CatchThePlayer); it is not the original code.
using UnityEngine;

/// <summary>
/// Moves the CharacterController each frame from inputMoveDirection (world space, length up to 1)
/// at the speed set for that direction, running when the "Run" button is held and running is
/// allowed, and falling under gravity while not grounded. With canControl off it stands still.
/// </summary>
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Character/Character Motor")]
public class CharacterMotor : MonoBehaviour
{
	/// <summary>Whether the motor follows its input; off, it does not move the controller.</summary>
	public bool canControl = true;

	/// <summary>The wanted direction of movement in world space, set by InputController.</summary>
	[System.NonSerialized]
	public Vector3 inputMoveDirection = Vector3.zero;

	/// <summary>Held for the input script; this motor does not jump.</summary>
	[System.NonSerialized]
	public bool inputJump = false;

	/// <summary>The mouse turn the input script passes on; only held, the camera turns the player.</summary>
	[System.NonSerialized]
	public Vector3 rotationDirection = Vector3.zero;

	/// <summary>True while the player moves against the way it faces.</summary>
	[System.NonSerialized]
	public bool isWalkingBackwards = false;

	[System.Serializable]
	public class Movement
	{
		// Walking speeds in units a second, by direction relative to the player's facing.
		public float maxForwardSpeed = 1.0f;
		public float maxSidewaysSpeed = 0.8f;
		public float maxBackwardsSpeed = 0.6f;

		/// <summary>Whether holding "Run" makes the player run; RunController clears it while exhausted.</summary>
		public bool canrun = true;
		/// <summary>Walking speeds are multiplied by this while running.</summary>
		public float runSpeedMultiplier = 2.5f;

		/// <summary>Downward acceleration while in the air, and the fastest fall.</summary>
		public float gravity = 9.81f;
		public float maxFallSpeed = 20f;

		/// <summary>The velocity the controller moved with in the last frame.</summary>
		[System.NonSerialized]
		public Vector3 velocity = Vector3.zero;
	}

	public Movement movement = new Movement();

	private CharacterController controller;

	void Awake()
	{
		controller = GetComponent<CharacterController>();
	}

	void Update()
	{
		if (!canControl || controller == null)
		{
			movement.velocity = Vector3.zero;
			isWalkingBackwards = false;
			return;
		}

		Vector3 horizontal = DesiredHorizontalVelocity();

		float fall = controller.isGrounded ? 0f : movement.velocity.y - movement.gravity * Time.deltaTime;
		fall = Mathf.Max(fall, -movement.maxFallSpeed);

		Vector3 velocity = new Vector3(horizontal.x, fall, horizontal.z);
		controller.Move(velocity * Time.deltaTime);

		movement.velocity = controller.velocity;
		if (controller.isGrounded) movement.velocity.y = 0f;
	}

	/// <summary>
	/// The input direction scaled by the walking (or running) speed for it: forward or backwards
	/// speed along the player's facing, sideways speed across it.
	/// </summary>
	Vector3 DesiredHorizontalVelocity()
	{
		Vector3 input = inputMoveDirection;
		input.y = 0f;
		if (input.sqrMagnitude > 1f) input = input.normalized;
		if (input.sqrMagnitude < 1E-08f)
		{
			isWalkingBackwards = false;
			return Vector3.zero;
		}

		Vector3 local = transform.InverseTransformDirection(input);
		isWalkingBackwards = local.z < 0f;

		float alongSpeed = local.z >= 0f ? movement.maxForwardSpeed : movement.maxBackwardsSpeed;
		Vector3 localVelocity = new Vector3(local.x * movement.maxSidewaysSpeed, 0f, local.z * alongSpeed);

		if (movement.canrun && Input.GetButton("Run"))
			localVelocity *= movement.runSpeedMultiplier;

		Vector3 world = transform.TransformDirection(localVelocity);
		world.y = 0f;
		return world;
	}
}
