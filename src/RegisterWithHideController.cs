using UnityEngine;

/// <summary>
/// Registers the warden with the 
/// HideController (check player godmode), so
/// that the warden can see the player.
/// </summary>
public class RegisterWithHideController : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Depends on the player state sitting under a parent that holds the HideController.
        PlayerState.Instance.transform.parent.GetComponentInChildren<HideController>().listOfWardens.Add(gameObject);
	}
	
    void OnDestroy() {
        // The removal only happens outside play mode; in play mode the guard stays in the list
        // after it is destroyed.
        if(!Application.isPlaying) {
            PlayerState playerState = PlayerState.Instance;
            if(playerState) {
                Transform playerStateTransform = playerState.transform;
                if(playerStateTransform) {
                    Transform hidecontrollerTransform = playerStateTransform.parent;
                    if(hidecontrollerTransform) {
                        HideController hc = hidecontrollerTransform.GetComponentInChildren<HideController>();
                        if(hc) {
                            hc.listOfWardens.Remove(gameObject);
                        }
                    }
                }
            }
        }
    }
}
