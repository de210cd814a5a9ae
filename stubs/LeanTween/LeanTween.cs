// Stand-in for the LeanTween tween library (LeanTween, LTDescr, LeanTweenType), written from the game's calls.
// Each call starts a tween that a hidden updater object (kept with DontDestroyOnLoad) moves on every frame of
// the frame loop: after its delay it eases from the value the target has then to the value asked for, calls
// onUpdate each frame and onComplete once at the end. Cancelled tweens call nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls on LeanTween become LTDescr entries through Add, which builds the updater on first use and
/// gives each tween a running id counted up from 1. Vector, Float and Path turn a getter and setter
/// into a begin step that reads the start value and an apply step that writes the eased value.
/// LeanTweenUpdater runs both, with onUpdate and Complete, using the ratio from Ease. The enum here
/// holds only eleven of LeanTween's ease types, so any other type a caller names does not exist in
/// this stub.
/// </summary>
public enum LeanTweenType
{
    linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutQuart,
    easeInOutSine, easeOutSine, easeOutBack, easeOutBounce,
}

public class LTDescr
{
    public int id;

    internal GameObject target;
    internal bool hasTarget;
    internal float time, delay, passed;
    // onUpdate gets from + (to - from) * eased ratio: the value of a value tween, else the ratio itself.
    internal float from = 0f, to = 1f;
    internal bool started, useUnscaledTime, orientToPath;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action begin;
    internal Action<float> apply;
    internal Action<float> onUpdate;
    internal Action onComplete;
    internal Action<object> onCompleteObject;
    internal object onCompleteParam;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { useUnscaledTime = useUnScaledTime; return this; }
    public LTDescr setOrientToPath(bool doesOrient) { orientToPath = doesOrient; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; return this; }
    public LTDescr setOnCompleteParam(object onCompleteParam) { this.onCompleteParam = onCompleteParam; return this; }

    internal void Complete()
    {
        onComplete?.Invoke();
        onCompleteObject?.Invoke(onCompleteParam);
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(2f - 2f * t, 2f) / 2f;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * Mathf.Pow(t, 4f) : 1f - Mathf.Pow(2f - 2f * t, 4f) / 2f;
            case LeanTweenType.easeInOutSine: return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                return 1f + (s + 1f) * Mathf.Pow(t - 1f, 3f) + s * Mathf.Pow(t - 1f, 2f);
            case LeanTweenType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            default: return t;
        }
    }
}

/// <summary>The hidden object whose Update moves every running tween on by one frame.</summary>
public class LeanTweenUpdater : MonoBehaviour
{
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue;
            if (d.hasTarget && d.target == null) { tweens.Remove(d); continue; }
            d.passed += d.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (d.passed < d.delay) continue;
            if (!d.started) { d.started = true; d.begin?.Invoke(); }
            float t = d.time <= 0f ? 1f : Mathf.Clamp01((d.passed - d.delay) / d.time);
            float e = LTDescr.Ease(d.ease, t);
            d.apply?.Invoke(e);
            d.onUpdate?.Invoke(d.from + (d.to - d.from) * e);
            if (t >= 1f && tweens.Remove(d)) d.Complete();
        }
    }
}

public class LeanTween
{
    static LeanTweenUpdater updater;
    static int lastId;

    static List<LTDescr> Tweens
    {
        get
        {
            if (updater == null)
            {
                var go = new GameObject("~LeanTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<LeanTweenUpdater>();
            }
            return updater.tweens;
        }
    }

    static LTDescr Add(GameObject target, float time, Action begin, Action<float> apply)
    {
        var d = new LTDescr { id = ++lastId, target = target, hasTarget = target != null, time = time, begin = begin, apply = apply };
        Tweens.Add(d);
        return d;
    }

    static LTDescr Vector(GameObject target, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        Vector3 from = Vector3.zero;
        return Add(target, time, () => from = get(), e => set(from + (to - from) * e));
    }

    static LTDescr Float(GameObject target, float time, Func<float> get, Action<float> set, float to)
    {
        float from = 0f;
        return Add(target, time, () => from = get(), e => set(from + (to - from) * e));
    }

    /// <summary>Moves along the points; a moved object faces its way when the tween says setOrientToPath(true).</summary>
    static LTDescr Path(GameObject target, float time, Func<float, Vector3> point, bool local)
    {
        Transform tr = target.transform;
        LTDescr d = null;
        d = Add(target, time, null, e =>
        {
            Vector3 before = local ? tr.localPosition : tr.position;
            Vector3 p = point(e);
            if (local) tr.localPosition = p; else tr.position = p;
            if (d.orientToPath && p != before) tr.rotation = Quaternion.LookRotation(local && tr.parent != null ? tr.parent.TransformDirection(p - before) : p - before);
        });
        return d;
    }

    // Cubic Bezier curves, four points each: start, two control points, end.
    static Vector3 Bezier(Vector3[] pts, float e)
    {
        int count = pts.Length / 4;
        int i = Mathf.Min((int)(e * count), count - 1);
        float u = e * count - i, v = 1f - u;
        Vector3 a = pts[i * 4], b = pts[i * 4 + 1], c = pts[i * 4 + 2], d = pts[i * 4 + 3];
        return a * (v * v * v) + b * (3f * v * v * u) + c * (3f * v * u * u) + d * (u * u * u);
    }

    // Catmull-Rom spline through pts[1] .. pts[n-2]; the first and last points only shape the ends.
    static Vector3 Spline(Vector3[] pts, float e)
    {
        int count = pts.Length - 3;
        int i = Mathf.Min((int)(e * count), count - 1);
        float u = e * count - i;
        Vector3 p0 = pts[i], p1 = pts[i + 1], p2 = pts[i + 2], p3 = pts[i + 3];
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.position, v => tr.position = v, to);
    }

    public static LTDescr move(GameObject gameObject, Vector3[] to, float time)
    {
        return Path(gameObject, time, e => Bezier(to, e), false);
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Vector(rectTrans.gameObject, time, () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v, to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localPosition, v => tr.localPosition = v, to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3[] to, float time)
    {
        return Path(gameObject, time, e => Bezier(to, e), true);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Float(gameObject, time, () => tr.position.y, y => tr.position = new Vector3(tr.position.x, y, tr.position.z), to);
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        return Float(rectTrans.gameObject, time, () => rectTrans.anchoredPosition.y, y => rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, y), to);
    }

    public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time)
    {
        return Path(gameObject, time, e => Spline(to, e), false);
    }

    public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time)
    {
        return Path(gameObject, time, e => Spline(to, e), true);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localScale, v => tr.localScale = v, to);
    }

    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        return Vector(rectTrans.gameObject, time, () => rectTrans.sizeDelta, v => rectTrans.sizeDelta = v, to);
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.eulerAngles, v => tr.eulerAngles = v, to);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localEulerAngles, v => tr.localEulerAngles = v, to);
    }

    public static LTDescr rotateX(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Float(gameObject, time, () => tr.eulerAngles.x, x => tr.eulerAngles = new Vector3(x, tr.eulerAngles.y, tr.eulerAngles.z), to);
    }

    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Float(gameObject, time, () => tr.eulerAngles.y, y => tr.eulerAngles = new Vector3(tr.eulerAngles.x, y, tr.eulerAngles.z), to);
    }

    /// <summary>Tints the object's renderer material; an object without a renderer only keeps the timing.</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        Renderer r = gameObject.GetComponent<Renderer>();
        Color from = Color.white;
        return Add(gameObject, time, () => { if (r != null) from = r.material.color; }, e => { if (r != null) r.material.color = Color.Lerp(from, to, e); });
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        Renderer r = gameObject.GetComponent<Renderer>();
        float from = 1f;
        return Add(gameObject, time, () => { if (r != null) from = r.material.color.a; }, e =>
        {
            if (r == null) return;
            Color c = r.material.color;
            c.a = from + (to - from) * e;
            r.material.color = c;
        });
    }

    /// <summary>The onUpdate of a value tween gets the value, running from "from" to "to".</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, time, null, null);
        d.from = from;
        d.to = to;
        return d;
    }

    public static LTDescr value(float from, float to, float time)
    {
        return value(null, from, to, time);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, null, null).setOnComplete(callback);
    }

    public static void cancel(GameObject gameObject)
    {
        Tweens.RemoveAll(d => d.hasTarget && d.target == gameObject);
    }

    public static void cancel(int uniqueId)
    {
        Tweens.RemoveAll(d => d.id == uniqueId);
    }

    public static void cancelAll(bool callComplete)
    {
        LTDescr[] all = Tweens.ToArray();
        Tweens.Clear();
        if (callComplete)
            foreach (LTDescr d in all) d.Complete();
    }
}
