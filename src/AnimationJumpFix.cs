/*
 * Once Activate is called, LateUpdate watches this transform; the first frame its position differs
 * from the one stored, it asks the parent's WardenAnimationEventHandler to reset position and
 * disarms itself through Reset.
 */
using UnityEngine;

public class AnimationJumpFix : MonoBehaviour 
{
	public bool jumpFixActive = false;
	private Vector3 posLastFrame = Vector3.zero;
	private Vector3 posThisFrame = Vector3.zero;



	void Start ()
	{

	}
	
	void Update () 
	{
	}
		
	void LateUpdate()
	{
		if (jumpFixActive == true)
		{
			posThisFrame = this.transform.position;
			if ( (posLastFrame - posThisFrame).magnitude > 0.0f )
			{
				transform.parent.GetComponent<WardenAnimationEventHandler>().ResetPositionAfterAnimationMoves();
				Reset();
			}
			else
			{
				posLastFrame = posThisFrame;
			}
		}
	}
	
	public void Reset()
	{
		posLastFrame = Vector3.zero;
		posThisFrame = Vector3.zero;	
		jumpFixActive= false;
	}
	
	public void Activate()
	{
		Debug.Log("Fix Activated !");
		// Seeding with the current position keeps the first LateUpdate from seeing a jump away
		// from zero.
		posLastFrame = transform.position;
		jumpFixActive = true;
	}
}
