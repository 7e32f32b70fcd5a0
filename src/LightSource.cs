using UnityEngine;

/* This class should be put on geometry mesh objects.
 * This allows the mesh gameobject to change its material color based on the object's light's color.
 * This is useful for spawn lights.
*/

public class LightSource : MonoBehaviour {
    void Update() {
        // This copies the light's colour every frame, so colour changes show up. renderer.material
        // gives this object its own material instance.
        renderer.material.color = light.color;
    }
}
