// Stand-in for the Unity engine (UnityEngine): vectors, quaternions, colours, Mathf, Random.
namespace UnityEngine
{
    public struct Vector2 { }
    public struct Vector3 { }
    public struct Vector4 { }
    public struct Quaternion { }
    public struct Matrix4x4 { }
    public struct Color { }
    public struct Color32 { }
    public struct Rect { }
    public static class Mathf { }
    public static class Random { }
}
