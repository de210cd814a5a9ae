// Stand-in for the Unity engine's audio, animation and effects (UnityEngine): values kept, nothing heard or shown.
namespace UnityEngine
{
    public sealed class AudioClip : Object { }
    public sealed class AudioSource : Behaviour { }
    public sealed class AudioListener : Behaviour { }
    public class Animator : Behaviour { }
    public struct AnimatorStateInfo { }
    public sealed class ParticleSystem : Component { }
}
