/*
 * Spawns visual sound waves at this position through SoundWaveManager, each given soundWaveRadius.
 * DoOneSoundwave makes a single wave per call, while SpawnSoundWaves repeats that every interval
 * seconds for as long as the component stays enabled.
 */
using UnityEngine;
using System.Collections;

public class WardenVisualSoundwaveEmitter : MonoBehaviour
{	
	public float soundWavelength = 0.3f;
	public float soundWaveSpeed = 10.0f;
	public float soundWaveCount = 2.0f;
	public float soundWaveRadius = 8.0f;
	public float interval = 1.0f;

	private void OnEnable()
	{
	}

	private IEnumerator SpawnSoundWaves()
	{
		while (enabled)
		{
			VisualSoundWave sw = SoundWaveManager.Instance.SpawnSoundWaveFromNumberOfWavesAndWavelength(transform.position, soundWaveCount, soundWavelength, soundWaveSpeed);
			sw.radius = soundWaveRadius;
			yield return new WaitForSeconds(interval);
		}
	}
	
	public void DoOneSoundwave()
	{
		// A disabled emitter spawns nothing, so animation steps then show no wave.
		if (enabled)
		{
			VisualSoundWave sw = SoundWaveManager.Instance.SpawnSoundWaveFromNumberOfWavesAndWavelength(transform.position, soundWaveCount, soundWavelength, soundWaveSpeed);
			sw.radius = soundWaveRadius;
		}
	}
}
