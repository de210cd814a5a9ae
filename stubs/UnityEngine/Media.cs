// Stand-in for the Unity engine's audio, animation and effects (UnityEngine): values kept, nothing heard or shown.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Playback calls do nothing here, unlike Unity, and ParticleSystem.IsAlive only reports
    /// whether Play was called more recently than Stop, not whether particles remain.
    /// </summary>
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public void Play() { }
        public void Pause() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed { get; set; } = 1f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
    }

    // No animation clips are loaded, so a state lasts no time.
    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public bool IsAlive() => playing;
    }
}
