// Stand-in for the iTween plug-in, written from the viewer's calls: a tween is a component on its object that,
// after its delay, eases position, rotation, scale or a material colour's alpha over its time, then sends
// oncomplete (with oncompleteparams) to oncompletetarget, else to its own object, and goes away.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only four ease types exist in this stub, so any other name given as "easetype" makes
    /// Enum.Parse throw, unlike iTween, which offers many more such as easeInQuad or spring.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeOutSine,
        easeInOutQuad,
        easeOutExpo
    }

    enum Kind { Move, MoveAdd, Rotate, RotateAdd, Scale, Fade }

    Kind kind;
    Hashtable args;
    float time = 1f, delay, elapsed;
    EaseType easeType = EaseType.easeOutExpo;
    bool isLocal, begun, done;
    Vector3 from, to, applied;
    float alphaFrom, alphaTo;
    string colorName = "_Color";

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        // An odd count drops the last argument in this stub, unlike iTween, which logs an error
        // and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    // A zero amount moves nothing: the tween then only waits its time and calls back.
    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, Kind.MoveAdd, args); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, Kind.RotateAdd, args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Fade, args); }

    // Ends the object's tweens where they are, without their callbacks.
    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>())
        {
            t.done = true;
            Destroy(t);
        }
    }

    // The tweens still running on the object.
    public static int Count(GameObject target)
    {
        int count = 0;
        foreach (iTween t in target.GetComponents<iTween>()) if (!t.done) count++;
        return count;
    }

    /// <summary>
    /// Keys other than those read here and in Begin and Complete, such as speed, looptype, onstart
    /// or onupdate, are ignored in this stub, unlike iTween, which honours them.
    /// </summary>
    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
        if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
        if (args.Contains("islocal")) t.isLocal = (bool)args["islocal"];
        if (args.Contains("namedcolorvalue")) t.colorName = (string)args["namedcolorvalue"];
        if (args.Contains("easetype"))
            t.easeType = args["easetype"] is EaseType ? (EaseType)args["easetype"] : (EaseType)Enum.Parse(typeof(EaseType), args["easetype"].ToString());
    }

    void Update()
    {
        if (done) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!begun)
        {
            begun = true;
            Begin();
        }
        float p = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        Apply(p >= 1f ? 1f : Ease(p));
        if (p >= 1f) Complete();
    }

    // The start values are taken when the delay is over.
    void Begin()
    {
        switch (kind)
        {
            case Kind.Move:
                from = isLocal ? transform.localPosition : transform.position;
                to = (Vector3)args["position"];
                break;
            case Kind.Rotate:
                from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
                to = (Vector3)args["rotation"];
                // Each angle turns the short way round.
                to = new Vector3(from.x + DeltaAngle(from.x, to.x), from.y + DeltaAngle(from.y, to.y), from.z + DeltaAngle(from.z, to.z));
                break;
            case Kind.Scale:
                from = transform.localScale;
                to = (Vector3)args["scale"];
                break;
            case Kind.MoveAdd:
            case Kind.RotateAdd:
                to = (Vector3)args["amount"];
                applied = Vector3.zero;
                break;
            case Kind.Fade:
                Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
                alphaFrom = renderers.Length > 0 ? renderers[0].material.GetColor(colorName).a : 1f;
                alphaTo = Convert.ToSingle(args["alpha"]);
                break;
        }
    }

    void Apply(float e)
    {
        Vector3 v = from + (to - from) * e;
        switch (kind)
        {
            case Kind.Move:
                if (isLocal) transform.localPosition = v; else transform.position = v;
                break;
            case Kind.Rotate:
                if (isLocal) transform.localRotation = Quaternion.Euler(v); else transform.rotation = Quaternion.Euler(v);
                break;
            case Kind.Scale:
                transform.localScale = v;
                break;
            case Kind.MoveAdd:
                transform.Translate(to * e - applied);
                applied = to * e;
                break;
            case Kind.RotateAdd:
                transform.Rotate(to * e - applied);
                applied = to * e;
                break;
            case Kind.Fade:
                foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
                {
                    Color c = r.material.GetColor(colorName);
                    c.a = alphaFrom + (alphaTo - alphaFrom) * e;
                    r.material.SetColor(colorName, c);
                }
                break;
        }
    }

    void Complete()
    {
        done = true;
        Destroy(this);
        if (!args.Contains("oncomplete")) return;
        GameObject target = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
        if (target) target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
            default: return 1f - (float)Math.Pow(2, -10 * t);
        }
    }

    static float DeltaAngle(float current, float target)
    {
        float d = (target - current) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }
}
