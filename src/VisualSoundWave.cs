/*
 * Drives a wave shader on this object's material. Each frame it advances t, passes it along with
 * wavelength, duration, speed and radius, and scales the object to the radius. Without a camera it
 * destroys itself.
 */
using UnityEngine;

public class VisualSoundWave : MonoBehaviour {

	public float radius = 2.0f;
	public float wavelength = 0.5f;
	public float duration = 1.0f;
	public float speed = 1.0f;
	public bool isContineous = false;

	private float t = 0;
	
	// Use this for initialization
	void Start () {
		if(Camera.main)
			Camera.main.depthTextureMode = DepthTextureMode.Depth;
		else if(Camera.current)
				Camera.current.depthTextureMode = DepthTextureMode.Depth;
		else
			Destroy(this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		
		if(isContineous)
			duration += Time.deltaTime;
		
		// For example, radius 2, duration 1 and speed 1 destroy the wave once t passes 4 s.
		if((speed*t > radius + duration*speed + 1.0f))
		{
			Destroy(gameObject);
		}

		t += Time.deltaTime;
		
		renderer.material.SetFloat("_Wavelength",wavelength);
		renderer.material.SetFloat("_Duration",duration);
		renderer.material.SetFloat("_Speed",speed);
		renderer.material.SetFloat("_t",t);
		renderer.material.SetFloat("_Radius",radius);
		
		transform.localScale = Vector3.one*radius*2;
	}
}
