// Stand-in for LegController of the Locomotion System package (third party), written from its
// caller in src/ (CatchThePlayer, which only switches it off); it is not the original code. It
// holds no settings and animates nothing.
using UnityEngine;

[AddComponentMenu("Locomotion/Leg Controller")]
public class LegController : MonoBehaviour
{
}
