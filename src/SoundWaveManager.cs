/*
 * Spawns visual sound-wave objects from a prefab through a single manager instance that is found
 * or created on first use. Instance looks for a scene object with the manager's name; if there is
 * none, it creates one and loads the prefab from Resources. The spawn methods clone the prefab
 * under the manager's transform and set its duration, wavelength and speed.
 */
using UnityEngine;

public class SoundWaveManager : MonoBehaviour {
	
	private static SoundWaveManager instance;
	
	public VisualSoundWave soundWaveSourcePrefab;
	
	public static SoundWaveManager Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject managerObject = GameObject.Find("Sound Wave Manager");
				
				if(!managerObject)
				{
					managerObject = new GameObject("Sound Wave Manager");
					instance = managerObject.AddComponent<SoundWaveManager>();
					
					//Load the prefab
					if(!instance.soundWaveSourcePrefab)
					{
						GameObject loadObject = (GameObject) Resources.Load("_Prefabs/Sound Visualization/Visual Sound Wave", typeof(GameObject));
						instance.soundWaveSourcePrefab = loadObject.GetComponent<VisualSoundWave>();
					}
				}
				else
				{
					// An existing object without this component leaves instance null, which the
					// check below logs before returning null.
					instance = managerObject.GetComponent<SoundWaveManager>();
				}
				
				if(!instance)
				{
					Debug.LogError("Sigh.. Add the damn script to Sound Wave Manager");
				}
			}
			
			return instance;
		}
	}
	
	public VisualSoundWave SpawnSoundWaveFromNumberOfWavesAndWavelength(Vector3 position,float numWaves,float wavelength, float speed)
	{
		
		VisualSoundWave soundWave = InstantiateWave(position);

	
		// Duration is the time for numWaves wavelengths to pass at the given speed. For example, 3
		// waves of 0.5 at speed 1.5 give 1 s.
		soundWave.duration = numWaves*wavelength/speed;
		soundWave.speed = speed;
		soundWave.wavelength = wavelength;
		
		return soundWave;
	}
	
	public VisualSoundWave SpawnSoundWaveFromDurationAndWavelength(Vector3 position, float duration, float wavelength, float speed)
	{
		
		VisualSoundWave soundWave = InstantiateWave(position);
		
		soundWave.duration = duration;
		soundWave.wavelength = wavelength;
		soundWave.speed = speed;
		
		return soundWave;
		
	}
	
	private VisualSoundWave InstantiateWave(Vector3 position)
	{
		
		GameObject go = (GameObject)Instantiate(soundWaveSourcePrefab.gameObject);
		
		VisualSoundWave soundWave = go.GetComponent<VisualSoundWave>();
		soundWave.transform.position = position;
		soundWave.transform.parent = this.transform;
		soundWave.name = "Sound Wave";
		
		return soundWave;
		
	}
	
}
