/*
 * Receives animation events on a warden's child model and forwards each step to the parent's
 * WardenSounds and WardenVisualSoundwaveEmitter; OnFootStrike skips this while the parent's
 * AISpeed reports running.
 */
using UnityEngine;

public class WardenAnimationEventCalls : MonoBehaviour 
{
	private WardenSounds sounds;
	private WardenVisualSoundwaveEmitter waves;

	void Start () 
	{
		sounds = transform.parent.GetComponent<WardenSounds>();
		waves = transform.parent.GetComponentInChildren<WardenVisualSoundwaveEmitter>();
	}
	
	void Update () 
	{
	
	}
	
	public void FootStep()
	{
		sounds.PlayOneFootstepSound();
		waves.DoOneSoundwave();
	}
	
	void OnFootStrike()
	{
		if( transform.parent.gameObject.GetComponent<AISpeed>().MovementState != AISpeed.State.running )
		{
			sounds.PlayOneFootstepSound();
			waves.DoOneSoundwave();
		}
	}
}
