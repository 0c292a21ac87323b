/*
 * Event-argument classes handed to touch and gesture listeners: TouchEventArgs for a single touch
 * point, and four gesture variants for manipulation, zoom, rotation and generic gestures. Each
 * constructor passes the name and center position to its base class and stores the rest in
 * properties with private or internal setters, so listener code can read but not change them.
 * ToString formats every field, together with FrameID and, for gestures, GestureState from the
 * base classes.
 */
using System;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
		public sealed partial class TouchEventArgs : BaseTouchEventArgs
		{
				public GameObject DownObj { get; internal set; }

				public int TouchID { get; internal set; }

				public int Width { get; private set; }

				public int Height { get; private set; }

				public bool IsMoving { get; internal set; }

				internal bool IsTimeSpanMoving { get; set; }//不太推荐使用该属性, 会增加几个MOVE事件


				/// <summary>
				/// TouchEntry.HandleTouchEvent creates one of these for each raw touch report.
				/// IsMoving and IsTimeSpanMoving start false, and their internal setters let
				/// library code change them later.
				/// </summary>
				internal TouchEventArgs (int id, int centerx, int centery, int width, int height)
            : base(centerx, centery)
				{
						TouchID = id;
						Width = width;
						Height = height;
						IsMoving = false;
						IsTimeSpanMoving = false;
				}
				public override string ToString ()
				{
						return String.Format ("TouchEventArgs: FrameID:{0}   ID:{1}  X:{2}  Y:{3}  Width:{4}  Height:{5}", FrameID, TouchID, X, Y, Width, Height);
				}
		}

		public sealed partial class ManipulateEventArgs : BaseGestureEventArgs
		{
				public double GestureName { get; private set; }

				public double DeltaScale { get; private set; }

				public double DeltaAngle { get; private set; }

				public Vector DeltaVector { get; private set; }

				public Point RotateCenter { get; private set; }


				/// <summary>
				/// Carries translation, scale and rotation together. RotateCenter is a separate
				/// argument from the center passed to the base, so it can differ from X and Y.
				/// </summary>
				public ManipulateEventArgs (string gn, double centerx, double centery, Vector deltaVector,
                                    double deltaScale, double deltaAngle, Point rotateCt)
            : base(gn, centerx, centery)
			{
						DeltaVector = deltaVector;
						DeltaScale = deltaScale;
						DeltaAngle = deltaAngle;
						RotateCenter = rotateCt;
				}

				public override string ToString ()
				{
						return string.Format ("ManipulateEventArgs: FrameID:{0}  X:{1}  Y:{2}  DeltaVector:{3}  DeltaScale:{4}  DeltaAngle:{5}  RotateCenter:{6}  GestureState:{7}",
                              FrameID, X, Y, DeltaVector, DeltaScale, DeltaAngle, RotateCenter, this.GestureState);
				}

		}

		//Win7下Zoom手势具有系统级别的特殊处理(有惯性等), 与伸缩Manipulate并不互斥
		public sealed partial class ZoomEventArgs : BaseGestureEventArgs
		{
				public double TotalScale { get; private set; }

				public double DeltaScale { get; private set; }

				/// <summary>
				/// Both scale values are stored exactly as given; this class does not compute one
				/// from the other.
				/// </summary>
				public ZoomEventArgs (string gn, double centerx, double centery, double totalScale, double deltaScale)
            : base(gn, centerx, centery)
				{
						TotalScale = totalScale;
						DeltaScale = deltaScale;
				}

				public override string ToString ()
				{
						return string.Format ("ZoomEventArgs: FrameID:{0}  X:{1}  Y:{2}  TotalScale:{3}  DeltaScale:{4}  GestureState:{5}",
                              FrameID, X, Y, TotalScale, DeltaScale, this.GestureState);
				}
		}

		public sealed partial class RotateEventArgs : BaseGestureEventArgs
		{
				public double TotalAngle { get; private set; }

				public double DeltaAngle { get; private set; }

				public bool IsClockWise { get; internal set; }

				/// <summary>
				/// On this object, X and Y are the rotation center. IsClockWise is not a
				/// constructor argument, so it stays false until its internal setter is used.
				/// </summary>
				public RotateEventArgs (string gn, double rotateCtx, double rotateCty, double totalAngle, double deltaAngle)
            : base(gn, rotateCtx, rotateCty)
				{
						DeltaAngle = deltaAngle;
						TotalAngle = totalAngle;
				}

				public override string ToString ()
				{
						return string.Format ("RotateEventArgs: FrameID:{0}  X:{1}  Y:{2}  TotalAngle:{3}  DeltaAngle:{4}  IsClockWise:{5}  GestureState:{6}",
                              FrameID, X, Y, TotalAngle, DeltaAngle, IsClockWise, this.GestureState);
				}
		}

		/// <summary>
		/// Unlike the other argument types, this class is not sealed.
		/// </summary>
		public class GestureEventArgs : BaseGestureEventArgs
		{
				public double TouchDist { get; internal set; }//[03.10]

				public double TouchArea { get; internal set; }//[03.14]

				public double Angle { get; internal set; }

				public int ClickCount { get; internal set; }

				/// <summary>
				/// In the constructor chain, this overload forwards with clickcount 0. The
				/// seven-argument overload runs the four-argument one first and then sets distance,
				/// angle and area, which otherwise stay 0.
				/// </summary>
				public GestureEventArgs (string gn, double centerx, double centery)
            : this(gn, centerx, centery, 0)
				{
				}

				public GestureEventArgs (string gn, double centerx, double centery, int clickcount)
            : base(gn, centerx, centery)
				{
						ClickCount = clickcount;
				}

				public GestureEventArgs (string gn, double centerx, double centery, int clickcount,
                                 double touchDist, double angle, double touchArea)
            : this(gn, centerx, centery, clickcount)
				{
						TouchArea = touchArea;
						TouchDist = touchDist;
						Angle = angle;
				}

				public override string ToString ()
				{
						return String.Format ("GestureEventArgs: FrameID:{0}  X:{1}  Y:{2}  Angle:{3}  TouchArea:{4}  TouchDist:{5}  ClickCount:{6}  GestureState:{7}",
                              FrameID, X, Y, Angle, TouchArea, TouchDist, ClickCount, this.GestureState);
				}
		}
}
