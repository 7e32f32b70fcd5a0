/*
 * Starts GameState's fade-out-from-black coroutine once, on start.
 */
using UnityEngine;

public class Fading : MonoBehaviour {

    void Start()
    {
        StartCoroutine(GameState.Instance.FadeOutBlack());
    }
}
