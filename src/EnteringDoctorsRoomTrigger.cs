/*
 * When a collider tagged DoctorsRoomDoor enters, this disables its own collider so it fires only
 * once, sets the main camera's far clip to 100 and plays the doctor's first clip for half a
 * second.
 */
using UnityEngine;

public class EnteringDoctorsRoomTrigger : MonoBehaviour
{
	public GameObject doctor;
	public AnimationClip[] doctorsAnimation;
	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "DoctorsRoomDoor")
		{
			collider.enabled = false;
			StartCoroutine(playDoctorAnimation());
		}
	}
	
	System.Collections.IEnumerator playDoctorAnimation()
	{
		Camera.main.farClipPlane = 100f;
		doctor.animation.Play(doctorsAnimation[0].name);
		yield return new WaitForSeconds(.5f);
		doctor.animation.Stop(doctorsAnimation[0].name);
	}
}
