// Stand-in for the Unity engine's input (UnityEngine.Input): no device is read, nothing is ever pressed.
namespace UnityEngine
{
    public static class Input { }
    public enum KeyCode { }
    public struct Touch { }
    public enum TouchPhase { }
}
