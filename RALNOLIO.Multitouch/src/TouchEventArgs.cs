using System;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
/* MULTI TOUCH */
	public partial class TouchEventArgs: BaseTouchEventArgs
	{
		#region Touch info
		private int _touchID;
		private int _frameID;
		private int _directionID;
		private double _velocity;
		private int _angle;
		private bool _isMultiTouch;
		private bool _isMoving;
		private bool _isTimeSpanMoving;
		private int _width;
		private int _height;

		private int _x = 0;
		private int _y = 0;
		private int _lastX = 0;
		private int _lastY = 0;
		#endregion

		#region Properties
		/// <summary>
		/// Value: 'RIGHT, UPRIGHT, UP, UPLEFT, LEFT, DOWNLEFT, DOWN, DOWNRIGHT'
		/// Direction value in touch movement
		/// </summary>
		public int DirectionID {
			get{ return this._directionID; }
		}

		public double Velocity {
			get{ return this._velocity; }
		}

		/// <summary>
		/// Angle(from X-Axis)
		/// </summary>
		public int Angle {
			get{ return this._angle; }
		}

		public bool IsMultiTouch {
			get{ return this._isMultiTouch; }
		}


		/// <summary>
		/// Unity Client: Last point X-Value, 
		///               (different from RALNOLIO.Multitouch which stores the pixel value).
		/// Normalized value corresponding to screen resolution.
		/// </summary>
		public int LastX {
			get{ return this._lastX; }
		}

		/// <summary>
		/// Unity Client: Last point Y-Value, 
		///               (different from RALNOLIO.Multitouch which stores the pixel value).
		/// Normalized value corresponding to screen resolution.
		/// </summary>
		public int LastY {
			get{ return this._lastY; }
		}

		#endregion
		
		/* OBSOLETE SINGLE TOUCH */
		public TouchEventArgs(int touchID, int frameID, int directionID, double velocity, int angle, int minX, int minY, int maxX, int maxY, int lastMinX, int lastMinY, bool isMultiTouch, int width, int height)
			: base(minX, minY)
		{
			// This constructor keeps only minX/minY; maxX, maxY, lastMinX and lastMinY are
			// accepted but not stored.
			this.TouchID = touchID;
			this.FrameID = frameID;
			this._directionID = directionID;
			this._velocity = velocity;
			this._angle = angle;
			// single point app - we don't set last position, if a manipulation method is
			// called on single point, it will be called as a dual manipulation but at a center 
			// of 1 point, and with Dv = 0
			// set current and last positions to current position
			this._x = minX;
			this._y = minY;
			// Last position equals current, so any delta computed from this event is zero.
			this._lastX = minX;
			this._lastY = minY;
			this._isMultiTouch = isMultiTouch;
			this.Width = width;
			this.Height = height;
		}
	
		// Unity Client
		public TouchEventArgs(int touchID, int frameID, 
								int x, int y, int lastX, int lastY, int w, int h,
								bool isMoving, bool isTimeSpanMoving)
			: base(x, y)
		{
			// Direction, velocity, angle and multi-touch flag keep their default values with this
			// constructor.
			this.TouchID = touchID;
			this.FrameID = frameID;
			this.IsMoving = isMoving;
			this.IsTimeSpanMoving = isTimeSpanMoving;

			this._x = x;
			this._y = y;
			this.Width = w;
			this.Height = h;

			this._lastX = lastX;
			this._lastY = lastY;
		}


	}
}
