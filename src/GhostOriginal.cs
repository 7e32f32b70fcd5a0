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
        foreach(AnimationState s in character.animation) {
            AnimationState s2 = animation[s.name];
            if(s2 == null) {
                animation.AddClip(s.clip, s.name);
                s2 = animation[s.name];
            }
            if(s2.enabled != s.enabled) {
                s2.wrapMode = s.wrapMode;
                s2.enabled = s.enabled;
                s2.speed = s.speed;
            }
            s2.weight = s.weight;
            s2.time = s.time;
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
