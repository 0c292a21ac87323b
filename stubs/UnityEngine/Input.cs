// Stand-in for the Unity engine (Input, Touch, Time, Screen, Application, Random, Resources): plain and headless.
// The host sets what a player would: mouse, screen size, frame time, data path, resources (see Host).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 hostMousePosition;
        internal static readonly bool[] hostButtons = new bool[3];
        static readonly bool[] now = new bool[3], before = new bool[3];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) { return now[button]; }
        public static bool GetMouseButtonDown(int button) { return now[button] && !before[button]; }
        public static bool GetMouseButtonUp(int button) { return !now[button] && before[button]; }

        // What the host set since the last frame becomes this frame's input.
        internal static void BeginFrame()
        {
            for (int i = 0; i < now.Length; i++) { before[i] = now[i]; now[i] = hostButtons[i]; }
            mousePosition = hostMousePosition;
        }

        internal static void Reset()
        {
            for (int i = 0; i < now.Length; i++) now[i] = before[i] = hostButtons[i] = false;
            mousePosition = hostMousePosition = Vector3.zero;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    // A touch as the input devices report it; the host or a test fills it in.
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds;
            time += seconds;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = time = 0f;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static bool fullScreen;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        // The player's data folder; the host sets it.
        public static string dataPath { get; set; } = Environment.CurrentDirectory;

        public static void Quit()
        {
            Host.QuitRequested = true;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The upper bound is excluded.
        public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }

        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        // What the host registered under the path, else null.
        public static Object Load(string path)
        {
            Object found;
            return registered.TryGetValue(path, out found) ? found : null;
        }

        public static void UnloadUnusedAssets() { }
    }
}
