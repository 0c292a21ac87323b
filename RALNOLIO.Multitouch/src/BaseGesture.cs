using System;
using UnityEngine;

namespace RALNOLIO.Multitouch {

    /// <summary>
    /// TouchGestureEventReceiver
    /// </summary>
    public abstract class BaseGesture : IGestureBase {

        /// <summary>
        /// Sentinel frame ID; it is far below any frame number a real touch would carry.
        /// </summary>
        protected const long INVALIDFRAME = -10000;

        /// <summary>
        /// Sentinel coordinate that subclasses can use to mark a position as not set.
        /// </summary>
        protected const Double INVALIDPOSITION = -10000;

        public String GestureEvent { get; internal set; }

        public TouchManager Manager { get; internal set; }

        public bool IsActive {
            get;set;
        }

        /// <summary>
        /// Falls back to the manager's object when no ResponseObj is set, so Manager must be
        /// initialised before this is read.
        /// </summary>
        public GameObject Obj 
        {
            get
            {
                if (ResponseObj == null)
                    return Manager.Obj;
                return ResponseObj;
            }
        }

        /// <summary>
        /// The object(or objects) which also wana respond the gestures
        /// but its sub-objects have already joined a Gesture.
        /// </summary>
        public GameObject ResponseObj { get; set; }

        /// <summary>
        /// Is set the handler to the events with the same game object with current the gesture detector
        /// </summary>
        internal virtual Boolean IsHandledEventsToo { get; set; }

        /// <summary>
        /// A new gesture starts active, with no event name, no response object and without handling
        /// events on the detector's own object.
        /// </summary>
        public BaseGesture() {
            GestureEvent = null;
            ResponseObj = null;
            IsHandledEventsToo = false;
            IsActive = true;
        }

        /// <summary>
        /// The finalizer only drops references; it does not call Dispose.
        /// </summary>
        ~BaseGesture() {
            Manager = null;
            ResponseObj = null;
        }

        /// <summary>
        /// Must run before Obj is read without a ResponseObj, or Manager is null there.
        /// </summary>
        internal virtual void Init(TouchManager manager) {
            Manager = manager;
        }

        #region override touch event handlers

        public virtual void TouchDownHandler(TouchEventArgs e) { }

        public virtual void TouchMoveHandler(TouchEventArgs e) { }

        public virtual void TouchUpHandler(TouchEventArgs e) { }

        #endregion override touch event handlers

        /// <summary>
        /// Subclasses return false to be skipped for per-frame calls.
        /// </summary>
        internal virtual Boolean IsOnFrameEnabled() { return true; }

        /// <summary>
        /// Called in every frame
        /// </summary>
        /// <param name="frameID">Current frame ID</param>
        protected internal virtual void OnFrame(long frameID) { }

        /// <summary>
        /// Clears internal states. Note: External references are not affected.
        /// </summary>
        protected internal virtual void Dispose() { }
    }
}
