/*
 * Lets this camera render with its own fog by swapping its fog values into the global
 * RenderSettings just before it renders and putting the previous global values back right after.
 * OnPreRender saves the current globals and applies the default fields. OnPostRender restores the
 * saved values, but only when the dirty flag shows that a swap happened this frame. Start and
 * Reset fill the per-camera fields from the scene's current fog.
 */
using UnityEngine;

[AddComponentMenu("Rendering/Per Camera Render Settings")]
public class CameraRenderSetting : MonoBehaviour
{
    public bool defaultFog;
    public Color defaultFogColor;
    public float defaultFogDensity;
    public float defaultFogStartDistance;
    public float defaultFogEndDistance;

    private bool _global_fog;
    private Color _global_fogColor;
    private float _global_fogDensity;
    private float _global_fogStartDistance;
    private float _global_fogEndDistance;


    /// <summary>
    /// Set by OnPreRender and cleared by OnPostRender, so globals are restored only after a
    /// matching swap; a post-render that follows a skipped pre-render writes nothing.
    /// </summary>
    private bool dirty;

    // Use this for initialization
    void Start()
    {
        // Starting from the scene's current fog means this camera renders with unchanged fog until
        // these fields are edited.
        defaultFog = RenderSettings.fog;
        defaultFogColor = RenderSettings.fogColor;
        defaultFogDensity = RenderSettings.fogDensity;
        defaultFogStartDistance = RenderSettings.fogStartDistance;
        defaultFogEndDistance = RenderSettings.fogEndDistance;

        // Record the global settings, if overridden by the user, they will be updated before the camera renders..
        _global_fog = RenderSettings.fog;
        _global_fogColor = RenderSettings.fogColor;
        _global_fogDensity = RenderSettings.fogDensity;
        _global_fogStartDistance = RenderSettings.fogStartDistance;
        _global_fogEndDistance = RenderSettings.fogEndDistance;
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Render the scene!
    private void OnPreRender()
    {
        // When disabled, nothing is swapped and dirty stays false, so OnPostRender also leaves the
        // globals alone.
        if (!enabled) return;

        // Replace the global settings with our custom one..
        _global_fog = RenderSettings.fog;
        _global_fogColor = RenderSettings.fogColor;
        _global_fogDensity = RenderSettings.fogDensity;
        _global_fogStartDistance = RenderSettings.fogStartDistance;
        _global_fogEndDistance = RenderSettings.fogEndDistance;

        RenderSettings.fog = defaultFog;
        RenderSettings.fogColor = defaultFogColor;
        RenderSettings.fogDensity = defaultFogDensity;
        RenderSettings.fogStartDistance = defaultFogStartDistance;
        RenderSettings.fogEndDistance = defaultFogEndDistance;

        dirty = true;
    }

    /// <summary>
    /// Runs after this camera has drawn, so other cameras and later frames see the scene's own fog
    /// again.
    /// </summary>
    void OnPostRender()
    {
        if (!dirty) return;

        // Restore global settings..
        RenderSettings.fog = _global_fog;
        RenderSettings.fogColor = _global_fogColor;
        RenderSettings.fogDensity = _global_fogDensity;
        RenderSettings.fogStartDistance = _global_fogStartDistance;
        RenderSettings.fogEndDistance = _global_fogEndDistance;

        dirty = false;
    }

    private void Reset()
    {
        // Runs in the editor when the component is added or reset, so the inspector starts from
        // the scene's current fog.
        defaultFog = RenderSettings.fog;
        defaultFogColor = RenderSettings.fogColor;
        defaultFogDensity = RenderSettings.fogDensity;
        defaultFogStartDistance = RenderSettings.fogStartDistance;
        defaultFogEndDistance = RenderSettings.fogEndDistance;
    }
}
