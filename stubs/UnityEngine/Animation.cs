// Stand-in for the Unity engine: the legacy Animation component. Named states run through their
// clip's length each frame, and the events the host put on a clip are sent when passed. Of a pose,
// only a clip's Transform localPosition.x/.y/.z curves (SetCurve) are applied: each frame every
// playing state samples them onto the transform at their path, lower layers first, so a higher
// layer's value stands; the frame a clip runs out it is sampled at its end. Weights are not blended.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend, Additive }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }

    public sealed class AnimationEvent
    {
        public string functionName;
        public float time, floatParameter;
        public int intParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        readonly List<(string path, int axis, AnimationCurve curve)> curves = new List<(string, int, AnimationCurve)>();
        public float length;
        public WrapMode wrapMode;
        public void AddEvent(AnimationEvent e) { events.Add(e); }
        /// <summary>Only Transform "localPosition.x", ".y" and ".z" are taken.</summary>
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            // The type is ignored and only the last letter of propertyName is read, so any
            // property ending in x, y or z is applied to that axis of localPosition; Unity
            // animates the property that is named.
            curves.Add((relativePath, "xyz".IndexOf(propertyName[propertyName.Length - 1]), curve));
        }
        internal bool HasCurves { get { return curves.Count > 0; } }
        internal void Sample(Transform root, float time)
        {
            foreach ((string path, int axis, AnimationCurve curve) in curves)
            {
                Transform t = path.Length == 0 ? root : root.Find(path);
                if (t == null) continue;
                Vector3 local = t.localPosition;
                local[axis] = curve.Evaluate(time);
                t.localPosition = local;
            }
        }
    }

    public class AnimationState
    {
        internal Animation owner;
        public string name;
        public AnimationClip clip;
        public float time, speed = 1f, weight;
        public int layer;
        public bool enabled;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
        internal float fadeTarget = -1f, fadeSpeed;
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        /// <summary>
        /// Does nothing here; in Unity it limits the state to animating mix, and its children when
        /// recursive is true.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive = true) { }
        public static implicit operator bool(AnimationState s) { return s != null; }
        internal WrapMode Wrap { get { return wrapMode != WrapMode.Default ? wrapMode : (owner.wrapMode != WrapMode.Default ? owner.wrapMode : clip.wrapMode); } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip;
        public WrapMode wrapMode;
        public AnimationCullingType cullingType;

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }
        public bool isPlaying { get { return states.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public void AddClip(AnimationClip c, string name)
        {
            RemoveClip(name);
            states.Add(new AnimationState { owner = this, name = name, clip = c });
            if (clip == null) clip = c;
        }
        /// <summary>
        /// firstFrame, lastFrame and addLoopFrame are ignored and the whole clip is added, whereas
        /// Unity makes a new clip from that frame range.
        /// </summary>
        public void AddClip(AnimationClip c, string name, int firstFrame, int lastFrame, bool addLoopFrame = false) { AddClip(c, name); }
        public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }

        void Start(AnimationState s)
        {
            if (!s.enabled) s.time = s.speed < 0f ? s.length : 0f;
            s.enabled = true;
        }
        public bool Play(PlayMode mode = PlayMode.StopSameLayer) { return clip != null && Play(states.First(s => s.clip == clip).name, mode); }
        public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = this[name];
            if (s == null) return false;
            foreach (AnimationState o in states)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.weight = 0f; o.fadeTarget = -1f; }
            // Rewinds even a state that is already playing; Unity's Play leaves an animation that
            // is already playing where it is.
            s.time = s.speed < 0f ? s.length : 0f;
            Start(s);
            s.weight = 1f; s.fadeTarget = -1f;
            return true;
        }
        public void CrossFade(string name, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = this[name];
            if (s == null) return;
            foreach (AnimationState o in states)
                if (o != s && o.enabled && (mode == PlayMode.StopAll || o.layer == s.layer)) Fade(o, 0f, fadeLength);
            Start(s);
            Fade(s, 1f, fadeLength);
        }
        public void Blend(string name, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState s = this[name];
            if (s == null) return;
            Start(s);
            Fade(s, targetWeight, fadeLength);
        }
        static void Fade(AnimationState s, float target, float length)
        {
            if (length <= 0f) { s.weight = target; s.fadeTarget = -1f; if (target == 0f) s.enabled = false; return; }
            s.fadeTarget = target;
            s.fadeSpeed = 1f / length;
        }
        public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; s.weight = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; s.weight = 0f; } }

        /// <summary>Moves every playing state on by its speed, sends the events passed, and ends the ones that ran out.</summary>
        internal void Advance(float dt)
        {
            List<(AnimationState state, float time)> posed = new List<(AnimationState, float)>();
            foreach (AnimationState s in states.ToList())
            {
                if (!s.enabled) continue;
                if (s.fadeTarget >= 0f)
                {
                    s.weight = Mathf.MoveTowards(s.weight, s.fadeTarget, s.fadeSpeed * dt);
                    if (s.weight == s.fadeTarget) { if (s.fadeTarget == 0f) s.enabled = false; s.fadeTarget = -1f; }
                }
                float from = s.time;
                s.time += dt * s.speed;
                if (s.clip != null)
                    foreach (AnimationEvent e in s.clip.events.ToList())
                    {
                        bool passed = s.speed >= 0f ? (e.time > from || (from == 0f && e.time == 0f)) && e.time <= s.time
                                                    : e.time < from && e.time >= s.time;
                        if (passed) SendEvent(e);
                    }
                float len = s.length;
                WrapMode wrap = s.Wrap;
                bool loops = wrap == WrapMode.Loop || wrap == WrapMode.PingPong;
                if (s.clip != null && s.clip.HasCurves) posed.Add((s, loops ? Mathf.Repeat(s.time, len) : Mathf.Clamp(s.time, 0f, len)));
                if (loops) { if (len > 0f && (s.time > len || s.time < 0f)) s.time = Mathf.Repeat(s.time, len); }
                else if (wrap == WrapMode.ClampForever) s.time = Mathf.Max(s.time, 0f); // time runs on past the end; the pose holds the last frame
                else if (s.time > len || s.time < 0f) { s.enabled = false; s.time = 0f; s.weight = 0f; }
            }
            foreach ((AnimationState state, float time) in posed.OrderBy(p => p.state.layer))
                state.clip.Sample(transform, time);
        }
        void SendEvent(AnimationEvent e)
        {
            // The argument is the first parameter that is set, in the order object, string,
            // non-zero int, non-zero float, else none; Unity passes the one matching the receiving
            // method's parameter type, or the AnimationEvent itself.
            object arg = e.objectReferenceParameter != null ? e.objectReferenceParameter
                : e.stringParameter != null ? e.stringParameter
                : e.intParameter != 0 ? e.intParameter
                : e.floatParameter != 0f ? (object)e.floatParameter : null;
            // A missing receiver is skipped silently here, where Unity logs an error for an event
            // that nothing receives.
            gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
        }
        internal override void CopyFrom(Component original)
        {
            Animation o = (Animation)original;
            states = o.states.Select(s => new AnimationState { owner = this, name = s.name, clip = s.clip, speed = s.speed, layer = s.layer, wrapMode = s.wrapMode, blendMode = s.blendMode }).ToList();
        }
    }
}

namespace UnityEngine
{
    public class ParticleAnimator : Component { public Color[] colorAnimation = new Color[5]; }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Only named by a using directive.</summary>
    internal static class Namespace { }
}

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
    }

    /// <summary>A curve through its keys, evaluated linearly between them and clamped at the ends.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length { get { return keys.Length; } }
        /// <summary>
        /// inTangent and outTangent are never read, so values between keys can differ from Unity,
        /// which shapes each segment with the keys' tangents.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
    }
}
