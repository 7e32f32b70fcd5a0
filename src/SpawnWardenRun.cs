/*
 * When the player or the spawned warden enters this trigger, starts the tutorial alarm and an
 * optional clip. After a delay it sends the warden running to the destination and switches this
 * trigger off. The warden is read from the SpawnWarden component on wardenTrigger, and the player
 * leaving stops the alarm.
 */
using UnityEngine;
using System.Collections;

public class SpawnWardenRun : MonoBehaviour {
	
	public GameObject wardenTrigger;
	public Transform destination;
	
	GameObject warden;
	bool activating;
	
	public float delay;
	
	public AudioClip wardenTutorialSound;
	public float volume = 1;
	
	private void OnTriggerEnter(Collider other)
	{
		
		// Needs SpawnWarden to have fired first; until then there is no warden to send running.
		warden = wardenTrigger.GetComponent<SpawnWarden>().wardenInstance;
		if(!warden)
			return;
		
		if(other.gameObject.name == "Player" || other.transform == warden.transform)
		{
			
			// The run starts once; a second entry during the delay would replay it.
			if(activating)
				return;
			activating = true;
			GameObject.Find("Effect tester").GetComponent<PanicMode>().PlayAlarmSoundTutorial();
			if(wardenTutorialSound){
				AudioSource.PlayClipAtPoint(wardenTutorialSound,transform.position,volume);
			}
			StartCoroutine(ActivateWarden());
		}
		
	}
	
	private void OnTriggerExit(Collider other)
	{
		if(other.gameObject.name == "Player")
			GameObject.Find("Effect tester").GetComponent<PanicMode>().StopAlarmSoundTutorial();
	}
	
	private IEnumerator ActivateWarden()
	{
		
		// Running stops during the delay and restarts only after the new target and path are set.
		warden.GetComponent<AISpeed>().StopRunning();

		yield return new WaitForSeconds(delay);
		
		warden.GetComponent<AIGoto>().enabled = true;
		warden.GetComponent<AIGoto>().target = destination.position;
		warden.GetComponent<AIGoto>().ResetFollowPath();
		warden.GetComponentInChildren<Animation>()["WardenRun2_copy"].weight = 0;
		warden.GetComponent<AISpeed>().StartRunning();

		// This is done last, because deactivating the object halts the coroutines it runs.
		gameObject.active = false;
	}
}
