// Stand-in for the Unity engine's rendering (UnityEngine): renderers, materials, meshes, textures, sprites, camera and screen as plain data; nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public enum TextureFormat { }
    public sealed class Sprite : Object { }
    public class Font : Object { }
    public class Material : Object { }
    public sealed class MaterialPropertyBlock { }
    public sealed class Shader : Object { }
    public sealed class Mesh : Object { }
    public struct CombineInstance { }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer { }
    public sealed class LineRenderer : Renderer { }
    public sealed class MeshFilter : Component { }
    public sealed class Light : Behaviour { }
    public sealed class Camera : Behaviour { }
    public static class Screen { }
    public enum ScreenOrientation { }
    public static class SystemInfo { }
    public static class RenderSettings { }
    public static class QualitySettings { }
    public static class Graphics { }
    public static class ScreenCapture { }
    public static class Gizmos { }
    public static class Cursor { }
    public static class ImageConversion { }
}
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { }
}
