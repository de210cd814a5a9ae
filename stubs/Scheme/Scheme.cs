// Stand-in for the launch-link plugin (LTUnity.Scripts.Scheme): the link the game was started from is $SCHEME_LAUNCHER_URI, none when unset.
namespace LTUnity.Scripts
{
    public static class Scheme
    {
        public static string getLauncherURI()
        {
            return System.Environment.GetEnvironmentVariable("SCHEME_LAUNCHER_URI") ?? "";
        }

        /// <summary>The part of a link after "scheme://", without slashes at its ends.</summary>
        public static string getTarget(string uri)
        {
            if (string.IsNullOrEmpty(uri)) return "";
            int i = uri.IndexOf("://");
            return (i < 0 ? uri : uri.Substring(i + 3)).Trim('/');
        }
    }
}
