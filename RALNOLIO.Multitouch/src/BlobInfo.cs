using UnityEngine;
using System;

namespace RALNOLIO.Multitouch {

    /// <summary>
    /// Touch blob information
    /// </summary>
	public class BlobInfo {
		/// <summary>
		/// Starts at 0 for a new touch; this class never changes it.
		/// </summary>
		internal int pauseFrame;
        internal BlobInfo(int touchId, int xx, int yy, int ww, int hh, long frameId) {
			this.ID = touchId;
            this.FrameID = frameId;
            this.TouchDownFrameID = frameId;
            this.TouchUpFrameID = -1;

            this.Width = ww;
            this.Height = hh;

            this.X = xx;
            this.Y = yy;
            this.LastX = xx;
            this.LastY = yy;
            this.DownX = xx;
            this.DownY = yy;
            // Down, current and last world points all start at the first contact, so the first
            // move delta is measured from there.
            this.DownUP = this.UP = this.LastUP = Camera.main.ScreenToWorldPoint (new Vector3(xx, yy));

            this.IsMoving = false;

            this.IsTimeSpanMoving = false;

			pauseFrame = 0;
        }

        ~BlobInfo() {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The copy keeps the down position, last position and moving flags, but TouchUpFrameID is
        /// reset to -1 and LastObj is not copied.
        /// </summary>
        internal BlobInfo Clone() {
            BlobInfo touchInfo = new BlobInfo(this.ID, (int)X, (int)Y, this.Width, this.Height, this.FrameID);
            touchInfo.DownObj = this.DownObj;
            touchInfo.DownX = this.DownX;
            touchInfo.DownY = this.DownY;
            touchInfo.DownUP = this.DownUP;

            touchInfo.LastX = this.LastX;
            touchInfo.LastY = this.LastY;
            touchInfo.LastUP = this.LastUP;

            touchInfo.TouchDownFrameID = this.TouchDownFrameID;

            touchInfo.IsMoving = this.IsMoving;

            touchInfo.IsTimeSpanMoving = this.IsTimeSpanMoving;

            return touchInfo;
        }

        /// <summary>
        /// Touch ID. Unique for the same Touch(finger) from Touch Down to Touch Up
        /// </summary>
        public Int32 ID { get; internal set; }
    
        /// <summary>
        /// The Frame ID the blob info is located
        /// </summary>
        public Int64 FrameID { get; internal set; }

        internal Boolean IsTimeSpanMoving { get; set; }

        internal Int64 TouchDownFrameID { get; set; }

        internal Int64 TouchUpFrameID { get; set; }

        public Boolean IsMoving { get; internal set; }

        public Double DownX { get; internal set; }

        public Double DownY { get; internal set; }

        /// <summary>
        /// The world position of Screen of touch down
        /// </summary>
        public Vector3 DownUP { get; internal set; }

        public Double X { get; internal set; }

        public Double Y { get; internal set; }

        /// <summary>
        /// The world position of Screen to track the last touch moving
        /// </summary>
        public Vector3 UP { get; internal set; }

        public Double LastX { get; internal set; }

        public Double LastY { get; internal set; }

        /// <summary>
        /// The world position of Screen to track the last touch moving
        /// </summary>
        public Vector3 LastUP { get; internal set; }


        public Int32 Width { get; internal set; }

        public Int32 Height { get; internal set; }

        /// <summary>
        /// Truncates to whole pixels; for example X 10.9 becomes 10.
        /// </summary>
        public Point Center {
            get {
                return new Point((int)X, (int)Y);
            }
        }

        /// <summary>
        /// Saving the target object
        /// </summary>
        public GameObject DownObj { get; internal set; }

        /// <summary>
        /// When Touch moved, save the touched object
        /// </summary>
        public GameObject LastObj { get; set; }

        /// <summary>
        /// True once either axis is at least threshold away from the down point.
        /// </summary>
        internal Boolean HasMovedFromStart(double threshold) {
            return !Blob.HasNotMoved(X, Y, DownX, DownY, threshold);
        }

        public override string ToString() {
            return string.Format("BlobInfo: FrameID:{0}  ID:{1}  X:{2}  Y:{3}  LastX:{4}  LastY:{5}  DownX:{6}  DownY:{7}  Width:{8}  Height:{9}  IsMoving:{10}",
                FrameID, ID, X, Y, LastX, LastY, DownX, DownY, Width, Height, IsMoving);
        }
    }
}
