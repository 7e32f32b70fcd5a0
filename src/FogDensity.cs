/*
 * While fogDensityChanged is set, each frame overwrites the first color-animation key of every
 * ParticleAnimator on objects tagged FogParticle, with RGB from fogColor and alpha from
 * alphaSlpiderValue. The tagged objects are collected once in Start, so objects created later are
 * not affected.
 */
using UnityEngine;

public class FogDensity: MonoBehaviour {
	public float alphaSlpiderValue;
	public bool fogDensityChanged;
	
	private GameObject[] fogParticles;
	private Color[] modifiedColors;
	private ParticleAnimator particleAnimator;
	
   public Color fogColor;
	
	// Use this for initialization
	void Start () {
		fogParticles = GameObject.FindGameObjectsWithTag("FogParticle");
    }
	
    // Update is called once per frame
    void Update () {
        if (fogDensityChanged){
			foreach (GameObject currentParticle in fogParticles)
			{
				particleAnimator = currentParticle.GetComponent<ParticleAnimator>();
				modifiedColors = particleAnimator.colorAnimation;
				modifiedColors[0].r = fogColor.r;
	            modifiedColors[0].g = fogColor.g;
	            modifiedColors[0].b = fogColor.b;
	            modifiedColors[0].a = alphaSlpiderValue;
				particleAnimator.colorAnimation = modifiedColors;
			}
		}
	}
}
