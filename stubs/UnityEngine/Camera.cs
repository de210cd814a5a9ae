// Stand-in for the Unity engine's camera and screen (UnityEngine): Camera as plain projection math over its transform
// (nothing is drawn), Screen (a 1920x1080 landscape window), SystemInfo, Cursor.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }

        // The tagged "MainCamera" that is active and enabled.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Nothing is drawn: the target is left cleared to the background colour.
        public void Render()
        {
            if (targetTexture != null) targetTexture.contents = backgroundColor;
        }

        float targetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float targetHeight => targetTexture != null ? targetTexture.height : Screen.height;
        float pixelWidth => targetWidth * rect.width;
        float pixelHeight => targetHeight * rect.height;
        float aspect => pixelWidth / pixelHeight;

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3((position.x - rect.x * targetWidth) / pixelWidth, (position.y - rect.y * targetHeight) / pixelHeight, position.z);

        // Half the view's height at the given distance in front of the camera.
        float HalfHeight(float distance) => orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            float h = HalfHeight(position.z);
            var local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            float vx = local.x / (h * aspect) * 0.5f + 0.5f, vy = local.y / h * 0.5f + 0.5f;
            return new Vector3(rect.x * targetWidth + vx * pixelWidth, rect.y * targetHeight + vy * pixelHeight, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static float dpi => 96f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed name, where Unity reports the machine's model.
        /// </summary>
        public static string deviceModel => "PC";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class Cursor
    {
        /// <summary>
        /// Only stored: setting it to false hides no pointer, unlike Unity.
        /// </summary>
        public static bool visible { get; set; } = true;
    }
}
