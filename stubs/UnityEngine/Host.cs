// Stand-in for the Unity engine's player loop, coroutines and yield instructions. Unity is not here: the host
// (the example host program or a test) builds the scene, sets input, screen and time, and calls Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        // Until the first frame the host is still building the scene: Awake and OnEnable wait for it.
        static bool loading = true;

        // Time.deltaTime of each frame, in seconds.
        public static float FrameTime = 1f / 60f;
        // Exceptions the scripts threw in messages; Unity logs them and goes on, and so does the loop.
        public static readonly List<Exception> Errors = new List<Exception>();
        // Set by Application.Quit; the loop quits at the end of that frame.
        public static bool QuitRequested { get; internal set; }
        public static bool HasQuit { get; private set; }

        // One frame: Awake/OnEnable of the scene (first frame only), Start, Update, coroutines, animations,
        // LateUpdate, end-of-frame coroutines, end-of-frame destroys, and the quit if one was asked for.
        public static void Frame()
        {
            if (HasQuit) return;
            if (loading)
            {
                loading = false;
                foreach (GameObject g in GameObject.all.ToArray())
                    if (g.transform.parent == null) Refresh(g);
            }
            Time.Advance(FrameTime);
            Input.BeginFrame();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && !b.destroyed && !b.started) { b.started = true; Call(b, "Start", null, false); }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && !b.destroyed && b.started) Call(b, "Update", null, false);
            RunCoroutines(false);
            foreach (GameObject g in GameObject.all.ToArray())
                foreach (Animation a in g.GetComponents<Animation>())
                    if (a.live) a.Step(Time.deltaTime);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && !b.destroyed && b.started) Call(b, "LateUpdate", null, false);
            RunCoroutines(true);
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) o.DestroyNow();
            }
            if (QuitRequested) Quit();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        // Runs frames until the condition holds (checked before each frame); false if it never did.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void SetMousePosition(float x, float y) { Input.hostMousePosition = new Vector3(x, y, 0f); }

        public static void SetMouseButton(int button, bool down) { Input.hostButtons[button] = down; }

        // What Resources.Load(path) returns.
        public static void RegisterResource(string path, Object asset) { Resources.registered[path] = asset; }

        // Takes a built object out of the scene as a prefab: Find, hit tests and the loop no longer see it,
        // and Instantiate makes scene copies of it.
        public static GameObject MakePrefab(GameObject g)
        {
            g.transform.parent = null;
            g.isAsset = true;
            Refresh(g);
            return g;
        }

        // OnApplicationQuit on every script, then OnDisable and OnDestroy as the scene goes.
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && !b.destroyed) Call(b, "OnApplicationQuit", null, false);
            DestroyScene();
        }

        // Empties the scene and the engine's state, for the next test.
        public static void Reset()
        {
            if (!loading) DestroyScene();
            GameObject.all.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            Resources.registered.Clear();
            Errors.Clear();
            loading = true;
            QuitRequested = false;
            HasQuit = false;
            Time.Reset();
            Input.Reset();
        }

        static void DestroyScene()
        {
            foreach (GameObject g in GameObject.all.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.isAsset) g.DestroyNow();
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        // Brings the scripts of an object and its children in line with their active state:
        // Awake the first time they are active, OnEnable/OnDisable as they start and stop running.
        internal static void Refresh(GameObject root)
        {
            if (loading || root.destroyed) return;
            foreach (Component c in root.components.ToArray()) Refresh(c);
            foreach (Transform child in root.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Refresh(Component c)
        {
            if (loading || c.destroyed) return;
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null && !m.awoken && c.gameObject.activeInHierarchy)
            {
                m.awoken = true;
                Call(m, "Awake", null, false);
            }
            Behaviour b = c as Behaviour;
            if (b == null || b.destroyed) return;
            bool run = b.m_Enabled && b.gameObject.activeInHierarchy;
            if (run && !b.live)
            {
                b.live = true;
                if (m != null) Call(m, "OnEnable", null, false);
            }
            else if (!run) Deactivate(b);
        }

        internal static void Deactivate(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || !b.live) return;
            b.live = false;
            if (b is MonoBehaviour) Call((MonoBehaviour)b, "OnDisable", null, false);
        }

        // Calls a script's method by name (private ones and inherited ones too), with the argument if it takes one.
        // A method that returns IEnumerator runs as a coroutine. False when the script has no such method.
        internal static bool Call(MonoBehaviour target, string name, object arg, bool passArg)
        {
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null) return false;
            ParameterInfo[] ps = method.GetParameters();
            object[] args = new object[0];
            if (ps.Length == 1)
            {
                object value = passArg ? arg : null;
                Type pt = ps[0].ParameterType;
                if (value != null && !pt.IsInstanceOfType(value) && value is IConvertible) value = Convert.ChangeType(value, pt);
                if (value == null && pt.IsValueType) value = Activator.CreateInstance(pt);
                args = new object[] { value };
            }
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator) StartCoroutine(target, (IEnumerator)result);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (byName.TryGetValue(name, out found)) return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
            return byName[name] = found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner) co.done = true;
        }

        static void Step(Coroutine co)
        {
            co.resumedFrame = Time.frameCount;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Errors.Add(e); Debug.LogException(e); more = false; }
            if (!more) { co.done = true; return; }
            co.wait = co.routine.Current;
            WaitForSeconds seconds = co.wait as WaitForSeconds;
            if (seconds != null) co.resumeAt = Time.time + seconds.seconds;
        }

        // After Update: routines waiting for the next frame, for their seconds, or for another routine.
        // At the end of the frame: routines waiting for WaitForEndOfFrame.
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                if (endOfFrame) ready = co.wait is WaitForEndOfFrame;
                else if (co.resumedFrame == Time.frameCount || co.wait is WaitForEndOfFrame) ready = false;
                else if (co.wait is WaitForSeconds) ready = Time.time >= co.resumeAt;
                else if (co.wait is Coroutine) ready = ((Coroutine)co.wait).done;
                else ready = true;
                if (ready) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object wait;
        internal float resumeAt;
        internal int resumedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
