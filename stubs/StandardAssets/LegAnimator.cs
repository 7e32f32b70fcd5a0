// Stand-in for LegAnimator of the Locomotion System package (third party), written from its
// callers in src/ (CatchThePlayer and WardenAnimationEventHandler, which only switch it on and
// off); it is not the original code. It holds no settings and animates nothing.
using UnityEngine;

[AddComponentMenu("Locomotion/Leg Animator")]
public class LegAnimator : MonoBehaviour
{
}
