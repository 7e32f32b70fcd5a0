using UnityEngine;

public class FootStepsPlayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The float argument is ignored; this plays whatever clip the AudioSource already holds.
	/// </summary>
	public void PlayStepSound(float f)
	{
		Debug.Log("Playing Step Sound");
		gameObject.GetComponent<AudioSource>().Play();
		
	}
}
