using UnityEngine;
 
/// <summary>
/// Swirls the screen image by an angle that grows with the player's drug level.
/// </summary>
[AddComponentMenu("Image Effects/Vortex")]
public class VortexEffect : ImageEffectBase
{
    public Vector2 radius = new Vector2(0.4f, 0.4f);
    public float angle = 50.0f;
    public Vector2 center = new Vector2(0.5f, 0.5f);
    public float effect = 0.3f;
    public float speed = 0.1f;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        float drugLevel = PlayerState.Instance.currentDrugLevel;
        
        // Drug level 2 gives angle * (1 + 4 * effect); the sine at speed makes the swirl sway back
        // and forth, reversing direction.
        float finalAngle = angle * (1f + drugLevel*drugLevel*effect) * Mathf.Sin(Time.time * speed) * 0.2f;
        ImageEffects.RenderDistortion(material, source, destination, finalAngle, center, radius);
    }
}
