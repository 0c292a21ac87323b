using System;
using System.Collections;

using UnityEngine;

using RALNOLIO.Multitouch.Client;

namespace RALNOLIO.Multitouch {
    /// <summary>
    /// Interface class for controlling all of multi-touch function
    /// </summary>
    public static class MultiTouch {

        /// <summary>
        /// Maps each game object to its TouchManager; Hashtable.Add throws if the same object is
        /// added twice.
        /// </summary>
        internal static Hashtable objTouchManagerDict = new Hashtable();

        static ITouchManager m_touchEventManager;

        /// <summary>
        /// The client instance for testing the socket from the Key or Mouse.
        /// </summary>
        internal static MTDataClient currClient;

        /// <summary>
        /// Initialize the handler container of the input touching data
        /// </summary>
        /// <param name="touchEventManager">The handler of the input data</param>
        public static void Init(ITouchManager touchEventManager) {
            m_touchEventManager = touchEventManager;
            InternalInit();
        }

        internal static void DisConnect() {
        }

        /// <summary>
        /// Always builds a new socket client, after disposing the current one.
        /// </summary>
        public static void ReConnect() {
            TouchEntry.Init(m_touchEventManager);
            if (currClient != null)
                currClient.Dispose();
            currClient = (MTDataClient)Activator.CreateInstance(typeof(MTSocketClient));
            currClient.Init();
        }

        /// <summary>
        /// TouchEntry must be given the manager before the client starts, because incoming frames
        /// are handed to TouchEntry.
        /// </summary>
        static void InternalInit() {
            TouchEntry.Init(m_touchEventManager);

            LaunchInputClient(TouchOptions.InputMode);
        }

        /// <summary>
        /// Only the default mode is supported; any other mode throws before the current client is
        /// touched.
        /// </summary>
        internal static void LaunchInputClient(MTInputMode mode) {
            Type type = null;
            switch (mode) {
                case MTInputMode.DEFAULT_MODE:
                    type = typeof(MTSocketClient);
                    break;
                default:
                    throw new Exception("Unkown Input Mode : " + mode.ToString());
            }

            // Keeps a running client of the same type, so calling this again does not reconnect.
            if (currClient != null) {
                if (currClient.GetType() == type)
                    return;
                else {
                    currClient.Dispose();
                    currClient = null;
                }
            }

            currClient = (MTDataClient)Activator.CreateInstance(type);
            currClient.Init();
        }

        internal static MTInputMode GetInputMode() {
            return TouchOptions.InputMode;
        }

        /// <summary>
        /// The client is switched before the option is stored, so if LaunchInputClient throws the
        /// stored mode is left unchanged.
        /// </summary>
        internal static void SetInputMode(MTInputMode mode) {
            if (mode != TouchOptions.InputMode) {
                LaunchInputClient(mode);

                TouchOptions.InputMode = mode;
                ShowOrHideMouse();
            }
        }

        static void ShowOrHideMouse() {
        }

        /// <summary>
		/// Disables the valid touches handled as some pre-defined gesture on the current game object.
		/// </summary>
		/// <param name="obj">GameObject withe specified touch event manager.</param>
		public static void DisableAllGesture(GameObject obj) {
			if (obj == null)
				throw new ArgumentNullException ();
		}

        /// <summary>
        /// Enables gesture on game object.
        /// </summary>
        /// <param name="g">G.</param>
		public static void EnableGameObjectGesture(GameObject g) {
			// Adds the dispatcher component and registers a manager; a second call for the same
			// object throws on the duplicate key.
			g.AddComponent ("EventDispatcher");
			TouchManager manager = new TouchManager ();
			objTouchManagerDict.Add (g, manager);
		}

        public static String GetVersion() {
            return Release.fullVersion;
        }
    }
}
