// Stand-in for the Unity engine's input (UnityEngine.Input): no device is read, nothing is ever pressed.
namespace UnityEngine
{
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => touches[index];
        public static string[] GetJoystickNames() => new string[0];
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, X = 120, Z = 122, KeypadEnter = 271,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // The order matters: the project casts a phase to its own TouchInfo by number.
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
