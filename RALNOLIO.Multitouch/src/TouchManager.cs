using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
	/// <summary>
	/// Tracks the active touch ids of one object and derives pan, zoom and rotate from their
	/// positions in Blob.blobs.
	/// </summary>
	public class TouchManager
	{
		public Collection<int> TouchIDs { get; private set; }

		private bool _isTouchPointsChanged;

		public TouchManager()
		{
			TouchIDs = new Collection<int>();
		}

		/// <summary>
		/// Adds without a duplicate check, so adding the same id twice makes it count twice in
		/// Calculate's averages.
		/// </summary>
		internal void AddTouchPoint(int id)
		{
			TouchIDs.Add(id);
			_isTouchPointsChanged = true;
		}

		/// <summary>
		/// Removing an id that is absent is a no-op and does not mark the set as changed.
		/// </summary>
		internal void RemoveTouchPoint(int id)
		{
			if (TouchIDs.Contains(id))
			{
				TouchIDs.Remove(id);
				_isTouchPointsChanged = true;
			}
		}

		internal bool Contains(int id)
		{
			return TouchIDs.Contains(id);
		}

		public GameObject Obj{get;internal set;}

		/// <summary>
		/// Cleared once Calculate has taken the center of a single touch.
		/// </summary>
		public bool isTouchPointsChanged { get { return _isTouchPointsChanged; } }

		private Point lastCenter = new Point();

		private Point Center;
		private Vector _translateVelocity = new Vector();
		private double _angleVelocity;
		private double _scaleVelocity;

		/// <summary>
		/// Pi/6 radians; pairs whose movement directions differ by more than this are skipped.
		/// </summary>
		private const double ANGLE_THRESHOLD = 0.5235987755982988; // 30 degrees
		private const double MIN_SCALE_THRESHOLD = -0.5;
		private const double MAX_SCALE_THRESHOLD = 1.0;

		/// <summary>
		/// Calculates pan, zoom, and rotate factors from active touchpoints.
		/// </summary>
		public void Calculate() {
			// With no touches, every stored velocity keeps its previous value.
			if (TouchIDs.Count <= 0) return;

			// With one touch, only translation is updated, as the change in position since the
			// last call, e.g. (110,50) after (100,50) gives (10,0). It is skipped while the touch
			// set is flagged as changed, so a new touch does not jump from a stale center.
			if (TouchIDs.Count == 1) {
				Center = new Point(Blob.blobs[TouchIDs[0]].X, Blob.blobs[TouchIDs[0]].Y);
				if (!isTouchPointsChanged) {
					_translateVelocity.X = Center.X - lastCenter.X;
					_translateVelocity.Y = Center.Y - lastCenter.Y;
				}
				lastCenter = Center;
				_isTouchPointsChanged = false;
				return;
			}

			double sumX = 0, sumY = 0;
			for (int i = 0; i < TouchIDs.Count; i++) {
				sumX += Blob.blobs[TouchIDs[i]].X;
				sumY += Blob.blobs[TouchIDs[i]].Y;
			}
			// Center is the mean position, e.g. touches at (0,0) and (10,20) give (5,10).
			sumX /= TouchIDs.Count; sumY /= TouchIDs.Count;
			Center = new Point(sumX, sumY);


			Vector vec = new Vector(); double angleVelocitySum = 0; double scaleVelocitySum = 0;
			// we'll compute the average pan/zoom/rotate of the finger pairing
			for (int i = 0; i < TouchIDs.Count; i++) {
				// Pairs the current and previous center with each touch's current and previous
				// position; a skipped pair adds nothing.
				_translateVelocity.X = _translateVelocity.Y = _angleVelocity = _scaleVelocity = 0;
				CalculateDualManipulation(Center, lastCenter, new Point(Blob.blobs[TouchIDs[i]].X, Blob.blobs[TouchIDs[i]].Y), new Point(Blob.blobs[TouchIDs[i]].LastX, Blob.blobs[TouchIDs[i]].LastY));
				vec.X += _translateVelocity.X;
				vec.Y += _translateVelocity.Y;
				angleVelocitySum += _angleVelocity;
				scaleVelocitySum += _scaleVelocity;
			}
			// Averages over all touches, including pairs that exceeded the angle threshold.
			_translateVelocity.X = vec.X / TouchIDs.Count;
			_translateVelocity.Y = vec.Y / TouchIDs.Count;
			_angleVelocity = angleVelocitySum / TouchIDs.Count;
			lastCenter = Center;
			_scaleVelocity = scaleVelocitySum / TouchIDs.Count;

		}

		/// <summary>
		/// Writes results into the instance fields rather than returning them; it returns early and
		/// leaves them unchanged when the pair is rejected.
		/// </summary>
		private void CalculateDualManipulation(Point p1, Point p2, Point p3, Point p4)
		{
			// 2 vectors drawn parallel from the line joining both points
			Vector v1 = new Vector(p1.Y - p3.Y, p1.X - p3.X);
			Vector v2 = new Vector(p2.Y - p4.Y, p2.X - p4.X);

			// angle between both vectors determines whether they move apart or together or rotational
			double angle = TouchUtil.RadianBetween(v1, v2);
			// The two vectors are treated as undirected lines, so the angle is folded into the
			// range 0 to pi/2.
			double angleComplement = Math.PI - angle;
			double theta = Math.Min(angle, angleComplement);

			// if point pairs don't move towards same direction, ignore point pairing
			if (theta > ANGLE_THRESHOLD) return;

			// if points move *towards* each other
			// swap point2
			if (angle > angleComplement) {
				Point pTemp = p2;
				p2 = p4;
				p4 = pTemp;
			}

			// compute point movement
			Point mid1_3 = TouchUtil.Interpolate(p1, p3, 0.5);
			Point mid2_4 = TouchUtil.Interpolate(p2, p4, 0.5);
			_translateVelocity.X = mid1_3.X - mid2_4.X;
			_translateVelocity.Y = mid1_3.Y - mid2_4.Y;

			// compute zoom
			double dist2_4 = (Point.Subtract(p2, p4)).Length;
			double dist1_3 = (Point.Subtract(p1, p3)).Length;
			// Relative change in distance, e.g. 12 after 10 gives 0.2; if p2 equals p4, the
			// division is by zero.
			_scaleVelocity = dist1_3 / dist2_4 - 1.0;

			// compute rotation
			double ang = Math.Atan2(p1.Y - mid1_3.Y, p1.X - mid1_3.X);
			double ang2 = Math.Atan2(p2.Y - mid2_4.Y, p2.X - mid2_4.X);

			// pythagorean theorem can't distinguish between 
			// counterclockwise and clockwise, so determine it clockwise
			bool clockwise = false;
			// Differences beyond pi wrap around, so the sign is flipped to choose the shorter
			// turn.
			if (((ang - ang2) > Math.PI)) {
				clockwise = false;
			} else if ((ang - ang2 < (-Math.PI))) {
				clockwise = true;
			} else {
				clockwise = ang > ang2;
			}

			// if moving apart, delta theta is +ve
			_angleVelocity = clockwise ? theta : -theta;
		}

		/// <summary>
		/// Get input data for a specific touchID.
		/// In some cases, a touch down event does not handle some logic because a touched object is not know.
		/// Then use this function to get corresponding touch info, with this info, touchmove and touchup functions can handle the touch event.
		/// </summary>
		/// <param name="touchID">Touch id</param>
		/// <returns>Current touch info.</returns>
		public BlobInfo GetBlobInfo(int touchID) {
			// No bounds or presence check; an id outside Blob.blobs throws.
			return Blob.blobs[touchID];
		}

		/// <summary>
		/// Updates stored blob info only for ids already tracked, and returns false otherwise.
		/// </summary>
		private bool UpdateCaptureTouchInfor(TouchEventArgs e) {
			if (TouchIDs != null && TouchIDs.IndexOf(e.TouchID) >= 0) {
				//each time before update a touch point, have to copy it's current info to last.
				BlobInfo info = GetBlobInfo(e.TouchID);
				// The current position must be copied to Last before it is overwritten, or the
				// per-frame delta is lost.
				info.LastX = info.X;
				info.LastY = info.Y;

				info.X = e.X;
				info.Y = e.Y;
				info.FrameID = e.FrameID;
				info.Width = e.Width;
				info.Height = e.Height;
				info.IsMoving = e.IsMoving;
				info.IsTimeSpanMoving = e.IsTimeSpanMoving;

				info.DownObj = e.DownObj;

				return true;
			}
			return false;
		}
	}
}
