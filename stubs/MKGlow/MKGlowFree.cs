// Stand-in for the MK Glow camera effect (MK.Glow.MKGlowFree): a component that can be switched on and off; nothing is drawn.
namespace MK.Glow
{
    public class MKGlowFree : UnityEngine.MonoBehaviour { }
}
