using System;
using System.Collections.ObjectModel;

using UnityEngine;

namespace RALNOLIO.Multitouch {

    /// <summary>
    /// Static table of live touches, indexed directly by touch ID.
    /// </summary>
    class Blob {

		internal static Collection<int> touchIDs = new Collection<int>();

		/// <summary>
		/// Touch IDs index this array directly, so they must lie in 0..32; the parser drops IDs
		/// outside that range.
		/// </summary>
		internal static BlobInfo[] blobs = new BlobInfo[TouchOptions.INPUT_COUNT_UPPERLIMIT];

        /// <summary>
        /// Update the touch info
        /// </summary>
        /// <param name="touchId">Id indicating this unckiue touch.</param>
        /// <param name="xx">Coordinate X in surface.</param>
        /// <param name="yy">Coordinate Y in surface.</param>
        /// <param name="ww">Width of the Rectangle that the finger touched(in surface) </param>
        /// <param name="hh">Hegith of the Rectangle that the finger touched(in surface) </param>
        /// <param name="frameId">The ID for the current frame(a frame happends when the a new finger is detected)</param>
        public static void UpdateTouchBlob(int touchId, int xx, int yy, int ww, int hh, long frameId) {
            // A known ID shifts the current values into the Last fields before overwriting them;
            // an unknown ID gets a fresh BlobInfo.
            if (touchIDs.Contains(touchId)) {
                blobs[touchId].LastX = blobs[touchId].X;
                blobs[touchId].LastY = blobs[touchId].Y;
                blobs[touchId].LastUP = blobs[touchId].UP;

                blobs[touchId].X = xx;
                blobs[touchId].Y = yy;
                blobs[touchId].Width = ww;
                blobs[touchId].Height = hh;
                blobs[touchId].FrameID = frameId;
                blobs[touchId].UP = Camera.main.ScreenToWorldPoint (new Vector3(xx, yy));
            }
            else {
                touchIDs.Add(touchId);
				blobs [touchId] = new BlobInfo(touchId, xx, yy, ww, hh, frameId);
            }
        }

        /// <summary>
        /// Only forgets the ID; the BlobInfo stays in the array and is replaced when the ID next
        /// touches down.
        /// </summary>
        public static void RemoveTouchBlob(int touchId) {
            if (touchIDs.Contains(touchId))
                touchIDs.Remove(touchId);
        }

		bool _isClicked;
		internal bool IsClicked {
			get {
                return _isClicked;
            }
			set {
                _isClicked = value;
            }
        }

        bool _isDoubleClicked;
        internal bool IsDoubleClicked {
            get {
                return _isDoubleClicked;
            }
            set {
                _isDoubleClicked = value;
            }
        }

        /// <summary>
        /// Both axes must stay strictly under the threshold. With threshold 5, moves of 4 and 4
        /// count as not moved; a move of 5 on either axis counts as moved.
        /// </summary>
        public static bool HasNotMoved(double x1, double y1, double x2, double y2, double threshold ) {
            return Math.Abs(x1 - x2) < threshold && Math.Abs(y1 - y2) < threshold;
        }
    }
}
