// Stand-in for the Unity engine (UnityEngine.GameObject): plain and headless, only the members the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            all.Add(this);
        }

        public bool activeInHierarchy { get { return activeSelf && !destroyed; } }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in all)
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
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

        internal override void OnDestroyObject()
        {
            base.OnDestroyObject();
            foreach (Component c in components) c.destroyed = true;
            all.Remove(this);
        }

        // Types named by string are looked up in every loaded assembly, as Unity looks in the project's scripts.
        internal static Type FindType(string className)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in a.GetTypes())
                    if ((t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t))
                        return t;
            throw new ArgumentException("no component type " + className);
        }
    }
}
