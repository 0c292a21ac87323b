using System;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
/* MULTI TOUCH */
	public class TouchEventArgs: EventArgs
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
		/// Unity Client: whether the cursor is moving.
		/// (0 or -1 == not moving ,-2 or 1 == moving)
		/// </summary>
		public bool IsMoving {
			// Set only by the Unity client constructor; the single-touch constructor leaves it
			// false.
			get{ return _isMoving; }
		}

		/// <summary>
		/// Unity Client: On Win32, a tap is mouse down + up.
		/// During the whole procedure, the mouse is not moving.
		/// A tap on win32 is considered as a 'stationary' touch as well.
		/// The extention is to mitigate the problem.
		///
		/// - A tap: from touchDown to touchUp: distance is small, time span is shorter, then it's a tap.
		/// - Otherwise, it's a stationary mouse.
		/// </summary>
		public bool IsTimeSpanMoving {
			// Also set only by the Unity client constructor, from its last argument.
			get{ 
				return _isTimeSpanMoving;
			}
		}

		/// <summary>
		/// Touch ID (from 0)
		/// </summary>
		public int TouchID {
			get{ return this._touchID; }
		}

		public int FrameID {
			get{ return this._frameID; }
		}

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


		// width and height values are not available on emulated touch events
		/// <summary>
		/// Width of the blob
		/// </summary>
		public int Width {
			get{ return this._width; }
		}

		/// <summary>
		/// Height of the blob
		/// </summary>
		public int Height {
			get{ return this._height; }
		}


		/// <summary>
		/// Unity Client: Touch point X-Value.
		/// Normalized value corresponding to screen resolution.
		/// </summary>
		public int X {
			get{ return this._x; }
		}

		/// <summary>
		/// Unity Client: Touch point Y-Value.
		/// Normalized value corresponding to screen resolution.
		/// </summary>
		public int Y {
			get{ return this._y; }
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

		/// <summary>
		/// Not set by either constructor; callers assign it after construction, and TouchManager
		/// copies it into the blob info.
		/// </summary>
		public GameObject DownObj { get; set; }
		#endregion
		
		/* OBSOLETE SINGLE TOUCH */
		public TouchEventArgs(int touchID, int frameID, int directionID, double velocity, int angle, int minX, int minY, int maxX, int maxY, int lastMinX, int lastMinY, bool isMultiTouch, int width, int height)
		{
			// This constructor keeps only minX/minY; maxX, maxY, lastMinX and lastMinY are
			// accepted but not stored.
			this._touchID = touchID;
			this._frameID = frameID;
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
			this._width = width;
			this._height = height;
		}
	
		// Unity Client
		public TouchEventArgs(int touchID, int frameID, 
								int x, int y, int lastX, int lastY, int w, int h,
								bool b, bool c)
		{
			// Direction, velocity, angle and multi-touch flag keep their default values with this
			// constructor.
			this._touchID = touchID;
			this._frameID = frameID;
			this._isMoving = b;
			this._isTimeSpanMoving = c;

			this._x = x;
			this._y = y;
			this._width = w;
			this._height = h;

			this._lastX = lastX;
			this._lastY = lastY;
		}


	}
}
