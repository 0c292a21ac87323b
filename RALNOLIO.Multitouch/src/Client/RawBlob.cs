using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace RALNOLIO.Multitouch.Client
{
	/// <summary>
	/// Use RawBlob as a indicator, to clarify that only struct is send through socket.
	/// in one word, the only! job for RawBlob is we need a storage to store one whole packet
	/// with a number of RawblobStrut packed.
	/// </summary>
	struct RawBlobStruct
	{
		/// <summary>
		/// 0 down, 1 move, 2 up, matching the RawBlob constants.
		/// </summary>
		public int action;  //	touch down 0, move 1, touch up 2
		public int x;
		public int y;
		public int w;
		public int h;
	}

	/// <summary>
	/// A DATA PACK FROM RALNOLIO SERVER
	/// Store the raw info of each touch point in one frame.
	///  
	///  Q: Touch id? 
	///  A: In actural use, the touch id is assigned by PQServer, not directly from Digitizer, or hardware
	/// </summary>
	class RawBlob
	{
		/// <summary>
		/// Touch down of the input blob / touchpoint. 
		/// Matches the existing PQMT numbers as well as the ones from RALNOLIO server
		/// </summary>
		public const int TouchDown = 0;

		/// <summary>
		/// Touch move of the input blob / touchpoint
		/// Matches the existing PQMT numbers as well as the ones from RALNOLIO server
		/// </summary>
		public const int TouchMove = 1;

		/// <summary>
		/// Touch up of the input blob / touchpoint
		/// Matches the existing PQMT numbers as well as the ones from RALNOLIO server
		/// </summary>
		public const int TouchUp = 2;

		/// <summary>
		/// Filled by InitRawBlobBuffer with 33 entries, one per id from 0 to 32.
		/// </summary>
		internal static RawBlob[] rawTouchBlobs;

		public int id;

		/// <summary>
		/// action: touch down, touch move, touch up.
		/// </summary>
		public RawBlobStruct body = new RawBlobStruct();
		public int x {
			get { return body.x; }
			set{ body.x = value; }
		}

		public int y {
			get { return body.y; }
			set{ body.y = value; }
		}

		public int w {
			get { return body.w; }
			set{ body.w = value; }
		}

		public int h {
			get { return body.h; }
			set{ body.h = value; }
		}

		public int action {
			get { return body.action; }
			set{ body.action = value; }
		}

		public bool isNewAction;
		/// <summary>
		/// If the action is TouchDown, then (lastAction == n/a)
		/// If the action is TouchMove, then (lastAction == TouchDown || TouchMove)
		/// If the action is TouchUp, the (lastAction == TouchMove || TouchDown)
		/// </summary>
		public int lastAction;

		private Collection<RawBlobStruct> waitingList;

		/// <summary>
		/// A fresh blob starts as TouchUp, so by CheckInputBlob only a TouchDown is accepted next.
		/// </summary>
		public RawBlob() : this(-1, 0, 0, 0, 0, TouchUp, false) {
		}

		public RawBlob(int id, int x, int y, int w, int h, int action, bool isNew) {
			this.id = id;

			this.body.x = x;
			this.body.y = y;
			this.body.w = w;
			this.body.h = h;
			this.body.action = action;

			lastAction = TouchUp;

			isNewAction = isNew;

			waitingList = new Collection<RawBlobStruct>();
		}


		/// <summary>
		/// Queue raw touch data
		/// </summary>
		/// <param name="rawTouch"></param>
		public void QueueRawTouch(ref RawBlobStruct rawTouch) {

			//assume always has followd rule: down, move, up.
			this.lastAction = rawTouch.action;
			int count = waitingList.Count;

			// Consecutive moves collapse to the newest, so a backlog of moves becomes one update;
			// down and up are never merged.
			if ((count > 0) && (waitingList[count - 1].action == TouchMove) && (rawTouch.action == TouchMove)) {
				// abandon one of the consectutive move objects
				waitingList[count - 1] = rawTouch;
				return;
			}

			waitingList.Add(rawTouch);
		}
		
		/// <summary>
		/// Takes the oldest queued packet (FIFO), copies it into body, and returns null when the
		/// queue is empty.
		/// </summary>
		public RawBlobStruct? ShiftRawTouch() {
			//important. remove from the first item
			if (waitingList.Count > 0) {
				// copy first item from the queue to the rawblob
				RawBlobStruct rawTouch = waitingList[0];

				this.body.x = rawTouch.x;
				this.body.y = rawTouch.y;
				this.body.w = rawTouch.w;
				this.body.h = rawTouch.h;
				this.body.action = rawTouch.action;

				waitingList.RemoveAt(0);

				return rawTouch;
			}

			return null;
		}

		/// <summary>
		/// Reuses the array if it exists but always replaces every element, discarding any queued
		/// packets.
		/// </summary>
		public static void InitRawBlobBuffer() {
			if (rawTouchBlobs == null) {
				rawTouchBlobs = new RawBlob[TouchOptions.INPUT_COUNT_UPPERLIMIT];
			}

			for (int i = 0; i < TouchOptions.INPUT_COUNT_UPPERLIMIT; i++) {
				rawTouchBlobs[i] = new RawBlob();
				rawTouchBlobs[i].id = i;
			}
		}
		
		//@param <(oldx, oldy)> is the position before.
		//       <(newx, newy)> is the position now.
		// check if the move is a obvious move. A larger threshold is better.
		public static bool CheckIsMoving(int oldx, int oldy, int newx, int newy, int action) {
			if (action == TouchMove) {
				// Point minus Size gives the displacement; a distance below
				// TouchOptions.MoveDistThreshold counts as not moving.
				Point pt = Point.Subtract(new Point(oldx, oldy), new Size(newx, newy));
				double dist = Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y);
				return dist >= TouchOptions.MoveDistThreshold;
			} else {
				// Down and up always count as moving.
				return true;
			}
		}
		

		/// <summary>
		/// CheckInputBlob()
		/// Check the current state is correct or not.
		/// if the blob after TouchUp is TouchDown it should return.
		/// some code in pqserver is not correct, 
		/// so place a check point here.
		/// </summary>
		/// <param name="inputx"></param>
		/// <param name="inputy"></param>
		/// <param name="action"></param>
		/// <param name="lastAction"></param>
		/// <returns></returns>
		public static bool CheckInputBlob(int inputx, int inputy, int action, int lastAction) {
			switch (lastAction) {
				case RawBlob.TouchDown: //because only proced down + move + up later on
										//when touch down , touch move or touch up is acceptable
					return action == RawBlob.TouchMove || action == RawBlob.TouchUp;
				case RawBlob.TouchMove:
					return action == RawBlob.TouchMove || action == RawBlob.TouchUp;
				case RawBlob.TouchUp:
					return action == RawBlob.TouchDown;
				default:
					return false;
			}
		}
	}
}
