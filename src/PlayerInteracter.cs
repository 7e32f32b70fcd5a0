/*
 * Each frame casts a ray from the camera along its forward axis, up to interactRange, against the
 * Interactable layer only. The hit object's HighlightableObject is highlighted and the previous
 * target cleared. Pressing Interact sends OnPlayerInteract to the hit object, a method that the
 * door handles and light switches define. Losing the hit clears the highlight.
 */
using UnityEngine;

public class PlayerInteracter : MonoBehaviour {
	public Transform playerCamera;	
	private HighlightableObject target;
	public float interactRange = 2f;
		
	// Use this for initialization
	void Start () {
		if(playerCamera == null){
			playerCamera = GameObject.Find("Main Camera").transform;
		}
	}	
	// Update is called once per frame
	void Update () {
		Ray ray = new Ray(playerCamera.position,playerCamera.forward);
		RaycastHit hit;
		// Shifting by the layer index gives a one-bit layer mask.
		int mask =  1 << LayerMask.NameToLayer("Interactable");
		bool hitSomething = Physics.Raycast(ray,out hit,interactRange,mask);
		Debug.DrawRay(playerCamera.position,playerCamera.forward*interactRange);
		if(hitSomething && hit.collider.gameObject.layer == LayerMask.NameToLayer("Interactable")){
			Debug.DrawLine(playerCamera.position,hit.collider.transform.position);
			var newTarget = hit.collider.gameObject.GetComponent<HighlightableObject>(); 
			// Unhighlights the previous target when the aim moves to another interactable object.
			if(target && target != newTarget){
				target.IsHightlighted = false;
			}
			target = newTarget; 
			// Objects without a HighlightableObject still receive the interaction, just with no
			// highlight.
			if(target){
				target.IsHightlighted = true;
			}
			if(Input.GetButtonDown("Interact")){
				hit.collider.SendMessage("OnPlayerInteract");
			}
		}else{
			if(target){
				target.IsHightlighted=false;
				target = null;
			}
		}
		
	}
	
	/// <summary>
	/// Clears the highlight but keeps the reference, so the next hit still compares against it.
	/// </summary>
	void OnDisable(){
		Debug.Log("disabled");
		if(target){
			target.IsHightlighted = false;
		}
	}
}
