// Stand-in for the SocialConnector plugin (the platform's share sheet): no share sheet on this machine, a share does nothing.
namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url = null, string textureUrl = null) { }
    }
}
