// Stand-in for the Unity engine: sound as timing only. A source plays its clip for the clip's
// length; nothing is heard.
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get; internal set; }
        public int channels { get; internal set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency, channels = channels, frequency = frequency };
        }
    }


    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, panLevel = 1f, spread, dopplerLevel = 1f, pan;
        public bool loop, mute, playOnAwake = true, bypassEffects, ignoreListenerVolume;
        public int priority = 128;
        float startTime = float.NegativeInfinity, pausedAt = -1f;
        AudioClip playing;

        public bool isPlaying
        {
            get
            {
                if (playing == null || pausedAt >= 0f || !gameObject.activeInHierarchy) return false;
                return loop || (Time.time - startTime) * Mathf.Abs(pitch) < playing.length;
            }
        }
        public float time
        {
            get { return playing == null ? 0f : (pausedAt >= 0f ? pausedAt : (Time.time - startTime) * Mathf.Abs(pitch)) % Mathf.Max(playing.length, 1E-06f); }
            set { startTime = Time.time - value / Mathf.Max(Mathf.Abs(pitch), 1E-06f); }
        }
        public void Play() { playing = clip; startTime = Time.time; pausedAt = -1f; }
        /// <summary>
        /// The delay is ignored, so playback starts at once; Unity instead waits that many samples
        /// before playing.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { playing = null; pausedAt = -1f; }
        public void Pause() { if (isPlaying) pausedAt = time; }
        /// <summary>A one-shot sound: nothing is heard, and it does not change what the source plays.</summary>
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { lastOneShot = c; }
        internal AudioClip lastOneShot;

        /// <summary>Plays a clip at a point from a temporary object that goes when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = clip; s.volume = volume; s.Play();
            Object.Destroy(go, clip.length);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

}
