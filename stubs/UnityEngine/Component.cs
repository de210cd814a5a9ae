// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour, Transform, RectTransform.
namespace UnityEngine
{
    public class Component : Object { }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class Transform : Component { }
    public class RectTransform : Transform { }
}
