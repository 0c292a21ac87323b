// Stand-in for the Unity engine (UnityEngine.Camera, Screen): headless; a camera only projects, nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // The enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.all)
                {
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled && g.activeInHierarchy && g.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        // Perspective projection of a camera at the origin looking along +z; z is the distance in front of it.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = position.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float unitsPerPixel = 2f * halfHeight / Screen.height;
            return new Vector3((position.x - Screen.width / 2f) * unitsPerPixel,
                               (position.y - Screen.height / 2f) * unitsPerPixel,
                               position.z);
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }
}
