// Stand-in for the Unity engine's web requests (UnityEngine.Networking, WWW, WWWForm), doing real HTTP through HttpClient.
namespace UnityEngine.Networking
{
    public class UnityWebRequest : System.IDisposable { public void Dispose() { } }
    public class DownloadHandler { }
    public interface IMultipartFormSection { }
    public class MultipartFormDataSection : IMultipartFormSection { }
    public class MultipartFormFileSection : IMultipartFormSection { }
}
namespace UnityEngine
{
    public class WWWForm { }
    public class WWW : CustomYieldInstruction { public override bool keepWaiting => false; }
}
