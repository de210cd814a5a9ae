// Stand-in for the Unity engine (UnityEngine): the frame loop, coroutines and their yield instructions, Time.
// FrameLoop is the stand-in's own driver (not engine API): the program and the tests step it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        double waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        // can it move on in this phase of the frame?
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            switch (waitingFor)
            {
                case null: return !endOfFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.timeAsDouble >= waitUntil;
                case Coroutine c: return !endOfFrame && c.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame;
            }
        }

        // run until the next yield that waits
        internal void Advance()
        {
            waitingFor = null;
            while (!done)
            {
                if (owner.destroyed) { Stop(); return; }
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = e.Current;
                switch (y)
                {
                    case IEnumerator nested: stack.Push(nested); continue; // includes CustomYieldInstruction
                    case WaitForSeconds w: waitingFor = w; waitUntil = Time.timeAsDouble + w.seconds; return;
                    case Coroutine c when c.done: continue;
                    default: waitingFor = y; return;
                }
            }
        }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { public WaitUntil(Func<bool> predicate) { p = predicate; } Func<bool> p; public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { public WaitWhile(Func<bool> predicate) { p = predicate; } Func<bool> p; public override bool keepWaiting => p(); }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTimeAsDouble + time; }
        public override bool keepWaiting => Time.unscaledTimeAsDouble < until;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        public virtual bool isDone => m_isDone;
        internal void Complete() { m_isDone = true; }
    }

    public static class Time
    {
        /// <summary>
        /// Each Step moves game time by exactly this sixtieth of a second times timeScale, and
        /// unscaled time by exactly the sixtieth, however much wall-clock time passed. In Unity,
        /// deltaTime and unscaledDeltaTime are measured from the real frame.
        /// </summary>
        internal const double Frame = 1.0 / 60.0;
        internal static double t, ut;
        internal static float dt = (float)Frame;
        public static float time => (float)t;
        public static double timeAsDouble => t;
        public static double unscaledTimeAsDouble => ut;
        public static float realtimeSinceStartup => (float)ut;
        public static float deltaTime => dt;
        public static float unscaledDeltaTime => (float)Frame;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        internal static void Reset() { t = ut = 0; dt = (float)Frame; timeScale = 1f; frameCount = 0; }
    }

    public static class FrameLoop
    {
        static readonly List<Component> live = new List<Component>();
        static readonly HashSet<Component> liveSet = new HashSet<Component>();
        static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
        internal static bool quitRequested;
        public static bool QuitRequested => quitRequested;

        internal static void Register(Component c) { if (liveSet.Add(c)) live.Add(c); }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.timeAsDouble + Math.Max(0f, delay)));

        static bool Runs(Component c) => !c.destroyed && c.m_gameObject != null && c.m_gameObject.registered && c.m_gameObject.activeInHierarchy && c.isEnabledForLoop;

        // one frame: Start for new components, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, Destroys, scene loads
        public static void Step()
        {
            if (quitRequested) return;
            Time.dt = (float)(Time.Frame * Time.timeScale);
            Time.t += Time.dt;
            Time.ut += Time.Frame;
            Time.frameCount++;
            live.RemoveAll(c => c.destroyed && liveSet.Remove(c));
            var snapshot = live.ToArray();

            foreach (var c in snapshot)
                if (!c.started && Runs(c)) { c.started = true; c.CallMaybeCoroutine("Start"); }
            foreach (var c in snapshot)
                if (c.started && Runs(c)) c.Call("Update");
            foreach (var c in snapshot)
                if (c is MonoBehaviour mb && !mb.destroyed && mb.invokes.Count > 0) mb.RunInvokes();
            RunCoroutines(false);
            foreach (var c in snapshot)
                if (c.started && Runs(c)) c.Call("LateUpdate");
            RunCoroutines(true);

            var due = pendingDestroy.Where(p => p.at <= Time.timeAsDouble).ToList();
            pendingDestroy.RemoveAll(p => p.at <= Time.timeAsDouble);
            foreach (var p in due) Object.DestroyNow(p.obj);
            SceneManagement.SceneManager.ProcessPending();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in live.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.coroutines.Count == 0) continue;
                foreach (var co in mb.coroutines.ToArray())
                    if (co.Ready(endOfFrame)) co.Advance();
            }
        }

        public static void RunFrames(int n) { for (int i = 0; i < n && !quitRequested; i++) Step(); }

        // steps until done() or until maxSeconds of real time passed (for work done outside the loop, e.g. HTTP)
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                if (quitRequested || sw.Elapsed.TotalSeconds > maxSeconds) return false;
                Step();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        // steps for that many seconds of (unscaled) game time, or until Application.Quit
        public static void Run(float seconds)
        {
            double end = Time.unscaledTimeAsDouble + seconds;
            while (!quitRequested && Time.unscaledTimeAsDouble < end) Step();
        }

        // destroys every object and clears the loop, Time and scenes
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) if (go.transform.parent == null) Object.DestroyNow(go);
            foreach (var go in GameObject.all.ToArray()) Object.DestroyNow(go);
            GameObject.all.Clear();
            live.Clear(); liveSet.Clear(); pendingDestroy.Clear();
            quitRequested = false;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.ClearCache();
        }

        internal static void Quit()
        {
            if (quitRequested) return;
            foreach (var c in live.ToArray()) if (!c.destroyed) c.Call("OnApplicationQuit");
            quitRequested = true;
        }
    }
}
