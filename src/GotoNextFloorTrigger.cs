using UnityEngine;

public class GotoNextFloorTrigger : MonoBehaviour {
    public MovieTexture video;

	public string floorLevelName = "Second_Floor_1";

	// The video shows only once NextLevel enables this on the player's entry, so Start and the
	// DontDestroyOnLoad come then too.
	void Awake()
	{
		enabled = false;
	}

	void Start() 
	{
		// An empty name only logs a warning; NextLevel loads the floor named here.
		if(floorLevelName == string.Empty)
		{
			Debug.LogWarning("Next floor is not specified for this trigger", gameObject);
		}
		DontDestroyOnLoad(this);
	}
	
	void Update()
	{
		
	}

    void OnGUI()
    {
        // The video is stretched over the whole screen on every GUI pass, with no alpha blending.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), video, ScaleMode.StretchToFill, false, 10.0f);
        video.Play();
    }
}
