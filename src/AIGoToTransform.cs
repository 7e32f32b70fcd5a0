/*
 * Moves the character across the ground plane to a target Transform's position with
 * CharacterController.SimpleMove while turning it to face the target's forward direction. When the
 * position is within 0.1 units and the facing within 5 degrees, Update sets done and turns the
 * component off on the next frame. Reset clears the flags. Speed and turn rate come from an
 * AISpeed on the same object, or else default to 0.95 and 1.
 */
using UnityEngine;

public class AIGoToTransform : MonoBehaviour
{	
	public Transform target;
	public Vector3 dir = Vector3.zero;
	
	public bool done = false;
	public bool rotationAcceptable = false;
	public bool reachedTargetPosition = false;
	public bool reachedTargetRotation = false;
	public float Anglebetween = 0;
	
	AISpeed aiSpeed;

	void Start() {
		aiSpeed = GetComponent<AISpeed>();
	}	
	
	public float speed
	{
		get
		{
			if (aiSpeed)
				return aiSpeed.Speed;
			else
				return 0.95f;
		}
	}
	
	public float rotationSpeed
	{
		get
		{
			if (aiSpeed)
				return aiSpeed.RotationSpeed;
			else
				return 1f;
		}
	}
	
	void Update()
	{
		if(done)
		{
			enabled = false;
			return;
		}
		
		if(!reachedTargetRotation)
		{
			dir = target.position - transform.position;
			dir.y = 0;
			dir.Normalize();
		}
		
		Vector3 targetPosition = target.position;
		
		targetPosition.y = transform.position.y;

		float distance = Vector3.Distance(targetPosition, transform.position);
		
		// Within 0.1 units the character is snapped onto the target at its own height, so later
		// frames measure zero distance.
		if(distance < 0.1f)
		{
			reachedTargetPosition = true;
			transform.position = targetPosition;
		}
		else if (!reachedTargetPosition)
		{
			CharacterController cc = GetComponent<CharacterController>();
			cc.SimpleMove(dir * speed);
		}
		
		if(Vector3.Angle(transform.forward, target.forward) < 5f)
		{
			rotationAcceptable = true;
		}
		else if(!reachedTargetRotation)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(target.forward), 
				rotationSpeed * Time.deltaTime);
			transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
			
			Anglebetween = Vector3.Angle(transform.forward, target.forward);
		}
		
		done = reachedTargetPosition && rotationAcceptable;
	}
	
	public void Reset()
	{
		done = false;
		rotationAcceptable = false;
		reachedTargetPosition = false;
		reachedTargetRotation = false;
	}
}
