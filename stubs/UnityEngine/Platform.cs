// Stand-in for the Unity engine's other services (UnityEngine): JsonUtility, the clipboard, the Android bridge.
namespace UnityEngine
{
    public static class JsonUtility { }
    public class GUIUtility { }
    public class AndroidJavaObject : System.IDisposable { public void Dispose() { } }
    public class AndroidJavaClass : AndroidJavaObject { }
}
