/*
 * Argument objects for the zoom, manipulate, rotate, drag and flick gesture events. Each
 * constructor copies its values into private fields, which are exposed only through getters. Each
 * one passes null and zero coordinates to the shared gesture base, so these objects carry no
 * position of their own. Manipulate and flick hold the same data: a touch id, an overall velocity,
 * an integer angle, and X and Y velocity components.
 */
using System;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
/* ZOOM EVENT ARGUMENTS */
	public partial class ZoomEventArgs : BaseGestureEventArgs
	{
		private double _factor;
		
		public ZoomEventArgs(double factor)
			: base(null, 0, 0)
		{
			this._factor = factor;
		}
		
		// velocity of zoom
		public double Factor { get { return this._factor; } }
	}

/* MANIPULATE EVENT ARGUMENTS */
	public partial class ManipulateEventArgs : BaseGestureEventArgs
	{
		private int _touchID;
		private double _manipulationVelocity;
		/// <summary>
		/// The angle is stored as given, with no unit conversion or range check.
		/// </summary>
		private int _angle;
		private double _velocityX;
		private double _velocityY;

		public ManipulateEventArgs(int touchID, double velocity, int angle, double velocityX, double velocityY)
			: base(null, 0, 0)
		{
			this._touchID = touchID;
			// The constructor's velocity parameter becomes the value returned by
			// ManipulationVelocity.
			this._manipulationVelocity = velocity;
			this._angle = angle;
			this._velocityX = velocityX;
			this._velocityY = velocityY;
		}
		
		public int TouchID { get { return this._touchID; } }
		public double ManipulationVelocity { get { return this._manipulationVelocity; } }
		public int Angle { get { return this._angle; } }
		public double VelocityX { get { return this._velocityX; } }
		public double VelocityY { get { return this._velocityY; } }
	}
	
	public partial class RotateEventArgs : BaseGestureEventArgs
	{
		/// <summary>
		/// Rotation speed is a single signed value, with no center point or touch id alongside it.
		/// </summary>
		private double _angleVelocity;
		
		public RotateEventArgs(double angleVelocity)
			: base(null, 0, 0)
		{
			this._angleVelocity = angleVelocity;
		}
		
		public double AngleVelocity { get { return this._angleVelocity; } }
	}
	
	public partial class DragEventArgs : BaseGestureEventArgs
	{
		/// <summary>
		/// Drag keeps the overall speed and its X and Y parts but, unlike flick and manipulate, has
		/// no touch id or angle.
		/// </summary>
		private double _manipulationVelocity;
		private double _velocityX;
		private double _velocityY;
		
		public DragEventArgs(double manipulationVelocity, double velocityX, double velocityY)
			: base(null, 0, 0)
		{
			this._manipulationVelocity = manipulationVelocity;
			this._velocityX = velocityX;
			this._velocityY = velocityY;
		}
		
		public double ManipulationVelocity { get { return this._manipulationVelocity; } }
		public double VelocityX { get { return this._velocityX; } }
		public double VelocityY { get { return this._velocityY; } }
	}
	
	public partial class FlickEventArgs : BaseGestureEventArgs
	{
		private int _touchID;
		private double _manipulationVelocity;
		private int _angle;
		private double _velocityX;
		private double _velocityY;
		
		public FlickEventArgs(int touchID, double velocity, int angle, double velocityX, double velocityY)
			: base(null, 0, 0)
		{
			this._touchID = touchID;
			// As in ManipulateEventArgs, the velocity parameter is exposed as
			// ManipulationVelocity.
			this._manipulationVelocity = velocity;
			this._angle = angle;
			this._velocityX = velocityX;
			this._velocityY = velocityY;
		}
		
		public int TouchID { get { return this._touchID; } }
		public double ManipulationVelocity { get { return this._manipulationVelocity; } }
		public int Angle { get { return this._angle; } }
		public double VelocityX { get { return this._velocityX; } }
		public double VelocityY { get { return this._velocityY; } }
	}
}
