// Stand-in for the Unity engine (UnityEngine.GameObject): plain and headless, only the members the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every object in creation order, prefabs (assets) included; Find only sees active scene objects.
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;

        /// <summary>
        /// Any string is kept as the tag here, while Unity raises an error when a tag that is not
        /// defined in the project's tag list is assigned.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here. Unity accepts only layers 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer;
        public bool activeSelf { get; internal set; }
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            all.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelf || destroyed) return false;
                Transform p = transform.parent;
                return p == null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Host.Refresh(this);
        }

        // Active objects only.
        public static GameObject Find(string name)
        {
            // Names are compared whole, so a string with slashes only matches an object with
            // exactly that name. Unity's Find also reads such a string as a path through the
            // hierarchy.
            foreach (GameObject g in all)
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour) Host.behaviours.Add((MonoBehaviour)c);
            c.OnAdded();
            Host.Refresh(this);
            return c;
        }

        public Component AddComponent(string className)
        {
            return AddComponent(FindType(className));
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public Component GetComponent(string className)
        {
            foreach (Component c in components)
                if (c.GetType().Name == className && !c.destroyed) return c;
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)c).ToArray();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        // This object and every descendant, depth first; inactive ones only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> found) where T : Component
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            found.AddRange(g.GetComponents<T>());
            foreach (Transform child in g.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, found);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        // Reaches the method (private too) on every MonoBehaviour of this object, with the argument.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && Host.Call((MonoBehaviour)c, methodName, value, true))
                    received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            transform.Detach();
            DestroyTree(this);
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Transform child in g.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in g.components.ToArray())
                if (!(c is Transform)) c.DestroyNow();
            g.destroyed = true;
            g.transform.destroyed = true;
            all.Remove(g);
        }

        // Types named by string are looked up in every loaded assembly, as Unity looks in the project's scripts.
        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

        internal static Type FindType(string className)
        {
            Type found;
            if (typesByName.TryGetValue(className, out found)) return found;
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && (t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t))
                        return typesByName[className] = t;
            }
            throw new ArgumentException("no component type " + className);
        }
    }
}
