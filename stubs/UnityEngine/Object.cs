// Stand-in for the Unity engine (UnityEngine): Object, GameObject.
namespace UnityEngine
{
    public class Object { }
    public sealed class GameObject : Object { }
}
