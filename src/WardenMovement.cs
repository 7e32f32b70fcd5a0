/*
 * Spawns a one-off footstep sound wave at the warden's position every second through
 * SoundWaveManager.
 */
using UnityEngine;
using System.Collections;

public class WardenMovement : MonoBehaviour {

	public VisualSoundWave soundWavePrefab;

	public float waveSpeed = 3f;

	public float numWaves = 1f;

	// Use this for initialization
	void Start () {
		StartCoroutine(SpawnFootstepWaves());
	}
	
	IEnumerator SpawnFootstepWaves() {
		// Start runs only once, so after disabling ends this loop, enabling the component again
		// does not restart it.
		while (enabled) {
			VisualSoundWave wave = SoundWaveManager.Instance.SpawnSoundWaveFromNumberOfWavesAndWavelength(transform.position, numWaves, 0.4f, waveSpeed);
			wave.isContineous = false;
			wave.name = "Warden foot step wave";
			yield return new WaitForSeconds(1);
		}
	}
}
