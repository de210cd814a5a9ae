// Stand-in for the Unity engine (UnityEngine): the frame loop, coroutines and their yield instructions, Time.
namespace UnityEngine
{
    public class YieldInstruction { }
    public class Coroutine : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { public WaitUntil(System.Func<bool> predicate) { p = predicate; } System.Func<bool> p; public override bool keepWaiting => !p(); }
    public class AsyncOperation : YieldInstruction { }
    public static class Time { }
}
