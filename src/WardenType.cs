/*
 * In Start, sets the skinned mesh material and the WardenSounds type from the chosen warden kind.
 * EmoWarden gets the dark material and dark sounds, and NaziWarden gets the light ones.
 */
using UnityEngine;

public class WardenType : MonoBehaviour
{


	public _WardenType TheWardenType;
	public Material dark;
	public Material light;


	private SkinnedMeshRenderer meshRenderer;

    public enum _WardenType
    {
        EmoWarden = 0,
        NaziWarden
    }

	// Use this for initialization
	void Start ()
	{
        // This object needs a WardenSounds component, and it or a child needs a
        // SkinnedMeshRenderer; otherwise the assignments below throw.
        WardenSounds sounds = gameObject.GetComponent<WardenSounds>();

		meshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer> ();
        if (TheWardenType == _WardenType.EmoWarden)
		{
			meshRenderer.material = dark;
            sounds.WardenType = WardenSounds.wardenType.dark;
		}
        if (TheWardenType == _WardenType.NaziWarden)
		{
			meshRenderer.material = light;
            sounds.WardenType = WardenSounds.wardenType.light;
        }
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
