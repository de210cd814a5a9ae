// Stand-in for the Unity engine (UnityEngine): Application, PlayerPrefs, Resources, TextAsset, Debug, the inspector attributes.
namespace UnityEngine
{
    public static class Application { }
    public enum RuntimePlatform { }
    public enum SystemLanguage { }
    public static class PlayerPrefs { }
    public static class Resources { }
    public class TextAsset : Object { }
    public static class Debug { }
    public class SerializeField : System.Attribute { }
    public class HideInInspector : System.Attribute { }
    public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
    public class ContextMenu : System.Attribute { public ContextMenu(string itemName) { } }
    public class RequireComponent : System.Attribute { public RequireComponent(System.Type type) { } }
}
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
