// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour, Debug, script attributes): plain and headless,
// only the members the scripts call. The player loop that calls the scripts' messages is in Host.cs.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public Renderer renderer { get { return gameObject.renderer; } }
        public Animation animation { get { return gameObject.animation; } }
        public Camera camera { get { return gameObject.camera; } }
        public Collider collider { get { return gameObject.collider; } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component GetComponent(string className) { return gameObject.GetComponent(className); }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

        internal virtual void OnAdded() { }

        internal virtual Component CloneComponent()
        {
            return (Component)MemberwiseClone();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Host.Deactivate(this);
            MonoBehaviour b = this as MonoBehaviour;
            if (b != null && b.awoken) Host.Call(b, "OnDestroy", null, false);
            if (b != null) Host.behaviours.Remove(b);
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        // OnEnable has been called and OnDisable not since.
        internal bool live;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; Host.Refresh(this); }
        }

        internal override Component CloneComponent()
        {
            Behaviour b = (Behaviour)base.CloneComponent();
            b.live = false;
            return b;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs the routine at once up to its first yield; the player loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Nothing here checks the object's active state, so the routine's first step runs even
            // on an inactive game object. Unity refuses to start a coroutine there and logs an
            // error.
            return Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutines(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // A copy is a fresh script object; Instantiate then copies its serialized fields.
        internal override Component CloneComponent()
        {
            MonoBehaviour b = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
            b.m_Enabled = m_Enabled;
            return b;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    /// <summary>
    /// With no editor, this marker changes nothing here. In Unity it makes the class's messages run
    /// in edit mode as well.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is dropped here, whereas Unity's editor lists the component under that
        /// path in its Add Component menu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
