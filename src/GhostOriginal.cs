using UnityEngine;

/* This performs animation blending on the ghost itself
 * I could imagine this being used for visual feedback to the player.
*/

public class GhostOriginal : MonoBehaviour {
    public GameObject character;
    public Vector3 offset;

    /// <summary>
    /// Mirrors each of character's animation states by name, adding missing clips. wrapMode and
    /// speed are copied only when the enabled flag differs, while weight and time are copied on
    /// every call.
    /// </summary>
    public void Synch() {
        foreach(AnimationState source in character.animation) {
            AnimationState mirror = animation[source.name];
            if(mirror == null) {
                animation.AddClip(source.clip, source.name);
                mirror = animation[source.name];
            }
            if(mirror.enabled != source.enabled) {
                mirror.wrapMode = source.wrapMode;
                mirror.enabled = source.enabled;
                mirror.speed = source.speed;
            }
            mirror.weight = source.weight;
            mirror.time = source.time;
        }
    }

    /// <summary>
    /// LateUpdate runs after all Updates, so this follows the character's movement from the same
    /// frame.
    /// </summary>
    void LateUpdate() {
        transform.position = character.transform.position + offset;
        transform.rotation = character.transform.rotation;
    }
}
