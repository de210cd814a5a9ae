// Stand-in for the Unity engine's physics (UnityEngine): colliders, rays and raycasts; no physics world, so a raycast against colliders finds nothing.
namespace UnityEngine
{
    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public struct Ray { }
    public struct RaycastHit { }
    public struct Plane { }
    public struct LayerMask { }
    public static class Physics { }
}
