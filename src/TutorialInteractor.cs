using UnityEngine;

public class TutorialInteractor: MonoBehaviour {
	PlayerInteracter playerInteracter;
	GameObject player;
	GameObject lookedAt;
	 
	// Use this for initialization
	void Start () {
		playerInteracter = GetComponent<PlayerInteracter>();
		if(! playerInteracter){
			Debug.LogError("TutorialInteractor needs a PlayerInteracter on the same game object");
			enabled = false;
			return;
		}
		player = GameObject.FindWithTag("Player");
	}
	
	// Update is called once per frame
	void Update () {
		Ray ray = new Ray(playerInteracter.playerCamera.position,playerInteracter.playerCamera.forward);
		RaycastHit hit;
		int mask =  1 << LayerMask.NameToLayer("Tutorial");
		bool hitSomething = Physics.Raycast(ray,out hit,playerInteracter.interactRange,mask);
		if(hitSomething && hit.collider.gameObject.layer == LayerMask.NameToLayer("Tutorial")){
			Debug.DrawLine(playerInteracter.playerCamera.position,hit.collider.transform.position);
			
			// Sent once each time the ray comes onto a Tutorial object, so the hint's fade is not
			// restarted every frame while the player keeps looking.
			if(hit.collider.gameObject != lookedAt)
				player.SendMessage("TutorialEvent",hit.collider.gameObject);
			lookedAt = hit.collider.gameObject;
		}else
			lookedAt = null;
	}
}
