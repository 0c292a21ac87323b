// Stand-in for the Unity engine (UnityEngine.Transform): plain and headless, only the members the scripts call.
// Setting parent keeps the world pose; FindChild looks at direct children; Rotate turns in local space.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform() { }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                // Unity refuses to make a transform its own parent or a child of one of its
                // descendants. This setter links any value, so such a call forms a loop in the
                // hierarchy.
                if (ReferenceEquals(value, m_Parent)) return;
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                Detach();
                if (value != null)
                {
                    m_Parent = value;
                    value.children.Add(this);
                    Vector3 s = value.lossyScale;
                    worldScale = new Vector3(worldScale.x / s.x, worldScale.y / s.y, worldScale.z / s.z);
                }
                position = worldPosition;
                rotation = worldRotation;
                localScale = worldScale;
                Host.Refresh(gameObject);
            }
        }

        internal void Detach()
        {
            if (m_Parent != null) m_Parent.children.Remove(this);
            m_Parent = null;
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// Here an index out of range throws ArgumentOutOfRangeException from the list, whereas
        /// Unity throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        // Direct children only; "a/b" walks down a path.
        public Transform FindChild(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = localRotation * Quaternion.Euler(eulerAngles);
        }

        // About a world point and world axis.
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }
    }
}
