using UnityEngine;

public class SoundSwitcher : MonoBehaviour {

	public AudioClip soundFromBack;
	public AudioClip soundFromFront;
	
	SoundManager soundman;
	CharacterMotor cm;

	private Vector3 entrancePosition = Vector3.zero;

	// Use this for initialization
	void Start () {
		GameObject soundManagerObject = GameObject.Find("SoundManager");
		if(soundManagerObject)
			soundman = soundManagerObject.GetComponent<SoundManager>();
		
		cm = GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterMotor>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player")){
			// The point where the player entered, used on exit to tell a walk-through from a step
			// in and back out.
			entrancePosition = other.transform.position;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			
			//Check position to see whether the player has really gone through the gate.
			if(Vector3.Distance(entrancePosition,other.transform.position) >= this.collider.bounds.size.z && soundman!=null)
			{//Walking past gate, not entering and leaving it.
				
				
				// A positive value means the player faces the same way as the gate's forward axis;
				// combined with walking backwards this gives the real direction of travel.
				float dot = Vector3.Dot(transform.forward, other.transform.forward);
				
				//Either the player is going backwards and walking forwards, or the other way around.
				//Play the sound that corresponds to this.
				if(dot>0 && !cm.isWalkingBackwards || dot<0 && cm.isWalkingBackwards)
					soundman.PlaySound(soundFromBack.name);
				else if(dot<0 && !cm.isWalkingBackwards || dot > 0 && cm.isWalkingBackwards)
					soundman.PlaySound(soundFromFront.name);
					
			}
		}
	}
	
}
