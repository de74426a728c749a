// Stand-in for the iTween animation plug-in: moves, rotates, scales and shakes a transform over scaled time after
// its delay, honours islocal, and calls onComplete by name on onCompleteTarget (or the tweened object) at the end.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, easeInSine, easeOutSine, easeInOutSine, easeOutElastic, easeOutBounce, spring }

    enum Kind { Position, Rotation, Scale, Shake }
    Kind kind;
    bool local;
    Vector3 from, to, amount;
    float time, delay, elapsed;
    /// <summary>
    /// The default is linear here, while iTween defaults to easeOutExpo.
    /// </summary>
    EaseType ease = EaseType.linear;
    string onComplete;
    GameObject onCompleteTarget;
    object onCompleteParams;
    bool begun, finished;
    Func<Vector3> resolveTo;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString()] = args[i + 1];
        return h;
    }

    static float F(Hashtable h, string k, float d) => h.ContainsKey(k) ? Convert.ToSingle(h[k]) : d;
    static bool Has(Hashtable h, string k) => h.ContainsKey(k);

    static iTween Make(GameObject target, Hashtable h, Kind kind)
    {
        var c = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry e in h) c[e.Key.ToString()] = e.Value;
        h = c;
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.local = h.ContainsKey("islocal") && (bool)h["islocal"];
        // Keys other than the ones read here, such as speed, looptype, onstart or onupdate, are
        // ignored in this stub, while iTween honours them. time defaults to 1 second, as it does
        // in iTween.
        t.time = F(h, "time", 1);
        t.delay = F(h, "delay", 0);
        if (h["easetype"] is EaseType et) t.ease = et;
        else if (h["easetype"] is string es && Enum.TryParse(es, true, out EaseType ep)) t.ease = ep;
        t.onComplete = h["oncomplete"] as string;
        t.onCompleteTarget = h["oncompletetarget"] as GameObject ?? target;
        t.onCompleteParams = h["oncompleteparams"];
        return t;
    }

    Vector3 Current()
    {
        switch (kind)
        {
            case Kind.Rotation: return local ? transform.localEulerAngles : transform.eulerAngles;
            case Kind.Scale: return transform.localScale;
            default: return local ? transform.localPosition : transform.position;
        }
    }
    void Apply(Vector3 v)
    {
        switch (kind)
        {
            case Kind.Rotation: if (local) transform.localRotation = Quaternion.Euler(v); else transform.rotation = Quaternion.Euler(v); break;
            case Kind.Scale: transform.localScale = v; break;
            default: if (local) transform.localPosition = v; else transform.position = v; break;
        }
    }

    static Vector3 Target(Hashtable h, string whole, Vector3 current)
    {
        Vector3 v = h[whole] is Vector3 w ? w : h[whole] is Transform tr ? tr.position : current;
        if (Has(h, "x")) v.x = F(h, "x", 0);
        if (Has(h, "y")) v.y = F(h, "y", 0);
        if (Has(h, "z")) v.z = F(h, "z", 0);
        return v;
    }

    static void To(GameObject target, Hashtable h, Kind kind, string key, bool from, bool add)
    {
        var t = Make(target, h, kind);
        var args = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry e in h) args[e.Key.ToString()] = e.Value;
        t.resolveTo = () =>
        {
            var cur = t.Current();
            if (kind == Kind.Rotation && (add || key == "amount"))
            {
                var a = args[key] is Vector3 av ? av : Vector3.zero;
                return cur + (key == "amount" ? a * 360 : a);
            }
            return Target(args, key, cur);
        };
        if (from)
        {
            // Starts at the given value now and returns to the current one.
            var cur = t.Current();
            var start = t.resolveTo();
            t.resolveTo = null;
            t.from = start; t.to = cur; t.begun = true;
            t.Apply(start);
        }
    }

    public static void MoveTo(GameObject target, Hashtable h) => To(target, h, Kind.Position, "position", false, false);
    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveFrom(GameObject target, Hashtable h) => To(target, h, Kind.Position, "position", true, false);
    public static void MoveFrom(GameObject target, Vector3 position, float time) => MoveFrom(target, Hash("position", position, "time", time));
    public static void RotateTo(GameObject target, Hashtable h) => To(target, h, Kind.Rotation, "rotation", false, false);
    public static void RotateTo(GameObject target, Vector3 rotation, float time) => RotateTo(target, Hash("rotation", rotation, "time", time));
    public static void RotateBy(GameObject target, Hashtable h) => To(target, h, Kind.Rotation, "amount", false, true);
    public static void RotateBy(GameObject target, Vector3 amount, float time) => RotateBy(target, Hash("amount", amount, "time", time));
    public static void RotateAdd(GameObject target, Vector3 amount, float time) => To(target, Hash("amount2", amount, "time", time), Kind.Rotation, "amount2", false, true);
    public static void ScaleTo(GameObject target, Hashtable h) => To(target, h, Kind.Scale, "scale", false, false);
    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));
    public static void ScaleFrom(GameObject target, Hashtable h) => To(target, h, Kind.Scale, "scale", true, false);
    public static void ScaleFrom(GameObject target, Vector3 scale, float time) => ScaleFrom(target, Hash("scale", scale, "time", time));
    public static void ShakePosition(GameObject target, Vector3 amount, float time) => ShakePosition(target, Hash("amount", amount, "time", time));
    public static void ShakePosition(GameObject target, Hashtable h)
    {
        var t = Make(target, h, Kind.Shake);
        t.amount = Target(h, "amount", Vector3.zero);
    }
    public static void Stop(GameObject target) { foreach (var t in target.GetComponents<iTween>()) Destroy(t); }

    static float Ease(EaseType e, float x)
    {
        switch (e)
        {
            case EaseType.linear: return x;
            // The quad, cubic, quart, expo, circ and sine types share one cubic curve for each
            // direction. Elastic, bounce, spring and every ease-out type fall to ease-out cubic.
            // In iTween, each type has its own curve.
            case EaseType.easeInQuad: case EaseType.easeInCubic: case EaseType.easeInQuart: case EaseType.easeInExpo: case EaseType.easeInCirc: case EaseType.easeInSine:
                return x * x * x;
            case EaseType.easeInOutQuad: case EaseType.easeInOutCubic: case EaseType.easeInOutQuart: case EaseType.easeInOutExpo: case EaseType.easeInOutCirc: case EaseType.easeInOutSine:
                return x < 0.5f ? 4 * x * x * x : 1 - Mathf.Pow(-2 * x + 2, 3) / 2;
            default: return 1 - Mathf.Pow(1 - x, 3);
        }
    }

    void Update()
    {
        if (finished) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!begun)
        {
            begun = true;
            if (kind == Kind.Shake) from = Current();
            else { from = Current(); to = resolveTo(); }
        }
        float p = time > 0 ? Mathf.Clamp01((elapsed - delay) / time) : 1;
        if (kind == Kind.Shake)
        {
            var s = amount * (1 - p);
            Apply((p >= 1) ? from : from + new Vector3(UnityEngine.Random.Range(-s.x, s.x), UnityEngine.Random.Range(-s.y, s.y), UnityEngine.Random.Range(-s.z, s.z)));
        }
        else Apply(Vector3.LerpUnclamped(from, to, Ease(ease, p)));
        if (p >= 1)
        {
            finished = true;
            Destroy(this);
            if (onComplete != null && onCompleteTarget) onCompleteTarget.SendMessage(onComplete, onCompleteParams);
        }
    }
}
