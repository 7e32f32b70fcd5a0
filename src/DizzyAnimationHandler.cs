/*
 * Layers a looping dizzy clip over the girl's other animations while enabled and fades it out over
 * two seconds when disabled. OnEnable turns the component off if the Animation or its "girl_dizzy"
 * clip is missing.
 */
using UnityEngine;

public class DizzyAnimationHandler : MonoBehaviour {
    public Animation girlAnim;
    public float dizzyWeight = 0.6f;
    public float dizzyFadeIn = 4f;

    void OnEnable() 
    {
        if (!girlAnim)
        {
            Debug.LogWarning("Missing girl animation reference.. disabling dizzy");
            enabled = false;
            return;
        }

        if (!girlAnim["girl_dizzy"])
        {
            Debug.LogWarning("Missing girl animation clip.. disabling dizzy");
            enabled = false;
            return;
        }

        // Layer 10 with Blend mode mixes the clip on top of lower layers instead of replacing
        // them.
        girlAnim["girl_dizzy"].layer = 10;
        girlAnim["girl_dizzy"].blendMode = AnimationBlendMode.Blend;
        girlAnim["girl_dizzy"].wrapMode = WrapMode.Loop;
        girlAnim.Blend("girl_dizzy", dizzyWeight, dizzyFadeIn);
    }

    void OnDisable() 
    {
        if (girlAnim)
        {
            girlAnim.Blend("girl_dizzy", 0f, 2f);
        }
    }

    void Update() 
    {
        girlAnim["girl_dizzy"].weight = dizzyWeight;
    }
}
