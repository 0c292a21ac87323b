/*
 * Defines the data carried by touch and gesture events. BaseTouchEventArgs records a centre X/Y
 * and stamps each instance with TouchEntry's current frame id and a millisecond tick count at
 * construction. BaseGestureEventArgs adds the gesture name, a state that starts at Progress, and a
 * read-only view of the blobs involved. DragEventArgs adds the total and per-event movement
 * vectors.
 */
using System;

namespace RALNOLIO.Multitouch {
    #region TouchEventHandler

    /// <summary>
    /// Touch Event class
    /// </summary>
    public abstract class BaseTouchEventArgs : EventArgs { 

        public Double X { get; private set; }

        public Double Y { get; private set; }

        public Int64 FrameID { get; internal set; }

        internal Int32 TimeStamp { get; private set; }

        public BaseTouchEventArgs(double centerx, double centery) {
            this.X = centerx;
            this.Y = centery;
            // The frame id is captured when the args are built, so args created during one frame
            // carry that frame's id; the internal setter lets library code restamp it.
            this.FrameID = TouchEntry.CurrFrameID;
            // Environment.TickCount counts milliseconds since system start as an Int32, so it
            // wraps to negative after about 24.9 days; compare stamps by difference, not by order.
            this.TimeStamp = Environment.TickCount;
        }
    }

    /// <summary>
    /// Gesture event class
    /// </summary>
    public class BaseGestureEventArgs : BaseTouchEventArgs {

        public System.Collections.ObjectModel.ReadOnlyCollection<BlobInfo> TouchBlobs { get { return touchBlobs; } }

        System.Collections.ObjectModel.ReadOnlyCollection<BlobInfo> touchBlobs;
        /// <summary>
        /// Write-only: the assigned list is wrapped, not copied, so later changes to that list show
        /// through TouchBlobs. TouchBlobs stays null until this is set.
        /// </summary>
        internal System.Collections.Generic.IList<BlobInfo> BlobInfoList { set { touchBlobs = new System.Collections.ObjectModel.ReadOnlyCollection<BlobInfo>(value); } }

        public GestureState GestureState { get; internal set; }

        public String GestureName { get; private set; }

        public BaseGestureEventArgs(String gn, double centerx, double centery)
            : base(centerx, centery) {
            GestureName = gn;
            // Every gesture args starts in Progress; code that raises the event changes
            // GestureState through the internal setter for other phases.
            this.GestureState = GestureState.Progress;
        }
    }

    /// <summary>
    /// Drag gesture event 
    /// </summary>
    public sealed partial class DragEventArgs : BaseGestureEventArgs { 
        
        public Vector TotalVector { get; private set; }

        public Vector DeltaVector { get; private set; }

        /// <summary>
        /// Taken from DeltaVector, so it is the change for this event only; use TotalVector for the
        /// change since the drag began.
        /// </summary>
        public double HorizontalChange { get { return DeltaVector.X; } }

        public double VerticalChange { get { return DeltaVector.Y; } }

        public DragEventArgs(String gn, double centerx, double centery, Vector totalVector, Vector deltaVector)
            : base(gn, centerx, centery) {
            TotalVector = totalVector;
            DeltaVector = deltaVector;
        }

        public override string ToString() {
            return string.Format("DragMoveEventArgs: FrameID:{0}  Event:{1}  X:{2}  Y:{3}  TotalVector:{4}  DeltaVector:{5}  GestureState:{6}",
                FrameID, GestureName, X, Y, TotalVector, DeltaVector, this.GestureState);
        }
    }
    #endregion TouchEventHandler
}
