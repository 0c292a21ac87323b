// Stand-in for the Unity engine (Camera, Physics, Collider, BoxCollider, RaycastHit, MeshFilter, Mesh, Bounds):
// headless; a camera only projects, nothing is drawn, and ray casts test BoxColliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;

        // The enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.all.ToArray())
                {
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled && g.activeInHierarchy && g.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        // Half the view's height at the given distance in front of the camera.
        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        // The camera looks along its transform's +z; z is the distance in front of it.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * HalfHeight(position.z) / Screen.height;
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel,
                                        (position.y - Screen.height / 2f) * unitsPerPixel,
                                        position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float pixelsPerUnit = Screen.height / (2f * HalfHeight(local.z));
            return new Vector3(local.x * pixelsPerUnit + Screen.width / 2f,
                               local.y * pixelsPerUnit + Screen.height / 2f,
                               local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        // Every enabled collider of an active object hit on the layers in the mask, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject g in GameObject.all.ToArray())
            {
                if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
                foreach (Collider c in g.GetComponents<Collider>())
                {
                    RaycastHit hit;
                    if (c.enabled && c.Raycast(ray, out hit, distance)) hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    // A box in its object's space; added to an object it spans the object's mesh, else a unit cube.
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void OnAdded()
        {
            MeshFilter filter = gameObject.GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                center = filter.sharedMesh.bounds.center;
                size = filter.sharedMesh.bounds.size;
            }
        }

        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            // In the box's space the ray stays a line and keeps its world distance as parameter.
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size / 2f, max = center + size / 2f;
            float near = 0f, far = maxDistance;
            if (!Slab(o.x, d.x, min.x, max.x, ref near, ref far)) return false;
            if (!Slab(o.y, d.y, min.y, max.y, ref near, ref far)) return false;
            if (!Slab(o.z, d.z, min.z, max.z, ref near, ref far)) return false;
            hitInfo.collider = this;
            hitInfo.distance = near;
            hitInfo.point = ray.GetPoint(near);
            return true;
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
            near = Math.Max(near, t1);
            far = Math.Min(far, t2);
            return near <= far;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    // Only its box: there is no geometry to draw.
    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }
    }
}
