using UnityEngine;
// abstract base class for mini games
public abstract class Minigame : MonoBehaviour {
	public abstract void StartGame();
	public abstract void StopGame();
	public abstract int GetCurrentWeight();
	public abstract bool DidLoose();
	
}
