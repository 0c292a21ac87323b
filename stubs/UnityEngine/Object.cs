// Stand-in for the Unity engine (UnityEngine.Object): plain and headless, only the members the scripts call.
// A destroyed object compares equal to null and is false as a bool, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj) Host.DestroyAtEndOfFrame(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static Object Instantiate(Object original)
        {
            // Here an original that is neither a GameObject nor a Component fails at this line:
            // null gives a NullReferenceException and, for example, a Material gives an
            // InvalidCastException. Unity instead throws ArgumentException for null and also
            // clones Objects of other kinds.
            GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            return Instantiate(original, source.transform.position, source.transform.rotation);
        }

        // Copies the whole hierarchy with its components, tags, layers and public fields; references
        // inside the copied hierarchy point at the copies. The copy gets Awake/OnEnable like any object.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is MonoBehaviour) CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.Refresh(copy);
            return original is Component ? map[original] : copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelf = source.activeSelf;
            Transform t = copy.transform, s = source.transform;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            if (parent != null) { t.m_Parent = parent; parent.children.Add(t); }
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component cc = c.CloneComponent();
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
                if (cc is MonoBehaviour) Host.behaviours.Add((MonoBehaviour)cc);
            }
            foreach (Transform child in s.children)
                CloneTree(child.gameObject, t, map);
            return copy;
        }

        // Unity copies what it serializes: public fields and [SerializeField] ones.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized)
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            if (obj != null && map.ContainsKey(obj)) return map[obj];
            if (value is Array)
            {
                Array a = (Array)((Array)value).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
                return a;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            // Any other value, including an instance of a plain [Serializable] class, is passed
            // over as the same reference, so the original and the copy share it. Unity gives the
            // copy its own deserialized instance of such a class.
            return value;
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
