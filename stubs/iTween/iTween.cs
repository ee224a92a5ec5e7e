// Stand-in for iTween: MoveTo, MoveBy, ScaleTo and ValueTo driven by an iTween component on the
// target (so a tween pauses while its object is inactive), with the hash keys the game passes;
// onupdate / oncomplete are called by method name with their params.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInQuint, easeOutQuint, easeInOutQuint, easeOutExpo, easeInElastic }
    public enum LoopType { none, loop, pingPong }

    string kind;
    Hashtable args;
    float time = 1f, delay, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    LoopType loop = LoopType.none;
    bool isLocal, running, forward = true;
    Vector3 from, to;
    float fromValue, toValue;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // An odd trailing argument is dropped silently here, whereas iTween's Hash logs an error
        // and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "moveby", args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args); }

    static void Launch(GameObject target, string kind, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.kind == kind) Destroy(old);
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        // The speed key, which iTween accepts in place of time, is ignored in this stub.
        tween.time = Number(args, "time", 1f);
        tween.delay = Number(args, "delay", 0f);
        tween.isLocal = args["islocal"] is bool b && b;
        if (args["looptype"] is LoopType l) tween.loop = l;
        object e = args["easetype"];
        if (e is EaseType et) tween.ease = et;
        else if (e is string s) tween.ease = (EaseType)Enum.Parse(typeof(EaseType), s, true);
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        object v = args[key];
        return v == null ? fallback : Convert.ToSingle(v);
    }

    void Begin()
    {
        running = true;
        Transform t = transform;
        switch (kind)
        {
            case "move":
                from = isLocal ? t.localPosition : t.position;
                // Only x, y and z are read here; iTween's MoveTo also takes a position as a
                // Vector3 or Transform, which this stub ignores.
                to = new Vector3(Number(args, "x", from.x), Number(args, "y", from.y), Number(args, "z", from.z));
                break;
            case "moveby":
                from = t.localPosition;
                to = from + new Vector3(Number(args, "x", 0), Number(args, "y", 0), Number(args, "z", 0));
                break;
            case "scale":
                from = t.localScale;
                // Only a Vector3 under scale is used; iTween's ScaleTo also accepts a Transform
                // there or separate x, y and z, which leave the scale unchanged in this stub.
                to = args["scale"] is Vector3 v ? v : from;
                break;
            default:
                fromValue = Number(args, "from", 0);
                toValue = Number(args, "to", 0);
                break;
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (!running)
        {
            if (elapsed < delay) return;
            elapsed -= delay;
            Begin();
        }
        float p = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        Apply(Evaluate(forward ? p : 1 - p));
        if (p < 1) return;
        if (loop != LoopType.none)
        {
            elapsed = 0;
            if (loop == LoopType.pingPong) forward = !forward;
            return;
        }
        Destroy(this);
        object complete = args["oncomplete"];
        if (complete is string method)
        {
            GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
            receiver.SendMessage(method, args["oncompleteparams"]);
        }
    }

    void Apply(float k)
    {
        Transform t = transform;
        switch (kind)
        {
            case "move":
                if (isLocal) t.localPosition = Vector3.Lerp(from, to, k); else t.position = Vector3.Lerp(from, to, k);
                break;
            case "moveby":
                t.localPosition = Vector3.Lerp(from, to, k);
                break;
            case "scale":
                t.localScale = Vector3.Lerp(from, to, k);
                break;
            default:
                if (args["onupdate"] is string method)
                {
                    GameObject receiver = args["onupdatetarget"] as GameObject ?? gameObject;
                    receiver.SendMessage(method, fromValue + (toValue - fromValue) * k);
                }
                break;
        }
    }

    float Evaluate(float t)
    {
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
            case EaseType.easeInQuint: return Mathf.Pow(t, 5);
            case EaseType.easeOutQuint: return 1 - Mathf.Pow(1 - t, 5);
            case EaseType.easeInOutQuint: return t < 0.5f ? 16 * Mathf.Pow(t, 5) : 1 - Mathf.Pow(-2 * t + 2, 5) / 2;
            case EaseType.easeInElastic:
                return t <= 0 ? 0 : t >= 1 ? 1 : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((t * 10 - 10.75f) * (2 * Mathf.PI / 3));
            default: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
        }
    }
}
