/*
 * A Unity component that works as a central hub for touch and gesture events. Listeners subscribe
 * through custom add and remove accessors, which combine delegates into private backing fields.
 * Producers call the matching on-methods to raise an event for a given GameObject. Each raiser
 * checks its field for null first, so raising an event with no subscribers does nothing. Handlers
 * run synchronously on the caller's thread, in subscription order.
 */
using UnityEngine;

namespace RALNOLIO.Multitouch
{
	public class EventDispatcher : MonoBehaviour
	{
		#region ITouchManager interface
		/// <summary>
		/// These backing multicast delegates are null until the first handler is added, and null
		/// again after the last one is removed.
		/// </summary>
		private TouchEventHandler _touchDown;
		private TouchEventHandler _touchMove;
		private TouchEventHandler _touchUp;
		private ZoomEventHandler _zoom;
		private RotateEventHandler _rotate;
		private DragEventHandler _drag;
		private ManipulateHandler _manipulate;
		private FlickHandler _flick;
		#endregion 

		#region 事件委派声明
		/// <summary>
		/// Every handler receives the target GameObject plus an argument object specific to the
		/// event.
		/// </summary>
		public delegate void TouchEventHandler(GameObject g, TouchEventArgs e);
		public delegate void ZoomEventHandler(GameObject g, ZoomEventArgs e);
		public delegate void RotateEventHandler(GameObject g, RotateEventArgs e);
		public delegate void DragEventHandler(GameObject g, DragEventArgs e);
		public delegate void ManipulateHandler(GameObject g, ManipulateEventArgs e);
		public delegate void FlickHandler(GameObject g, FlickEventArgs e);
		#endregion

		#region ITouchManager interface
		// add and remove event handlers
		/* MULTI TOUCH EVENTS */
		public event TouchEventHandler TouchDown {
			// Adding the same handler twice makes it run twice per raise, and each removal drops
			// one instance.
			add {
				_touchDown += value;
			}
			remove {
				_touchDown -= value;
			}
		}

		public event TouchEventHandler TouchMove {
			add {
				_touchMove += value;
			}
			remove {
				_touchMove -= value;
			}
		}

		public event TouchEventHandler TouchUp {
			add {
				_touchUp += value;
			}
			remove {
				_touchUp -= value;
			}
		}

		// raise events 
		/*	MULTI TOUCH RAISER	*/
		public void onTouchDown(GameObject g, TouchEventArgs e) {
			// Only the touch-down raiser logs to the Unity console, once per raise, and only when
			// a handler is subscribed.
			if (_touchDown != null) {
				print("eventdispatcher touch down");
				_touchDown(g, e);
			}
		}

		public void onTouchMove(GameObject g, TouchEventArgs e) {
			if (_touchMove != null)
				_touchMove(g, e);
		}

		public void onTouchUp(GameObject g, TouchEventArgs e) {
			if (_touchUp != null)
				_touchUp(g, e);
		}
		#endregion

		#region OTHER EVENTS
		/* ZOOM EVENT */
		public event ZoomEventHandler Zoom {
			add {
				_zoom += value;
			}
			remove {
				_zoom -= value;
			}
		}

		public void onZoom(GameObject g, ZoomEventArgs e) {
			if (_zoom != null)
				_zoom(g, e);
		}

		/* ROTATE EVENT */
		public event RotateEventHandler Rotate {
			add {
				_rotate += value;
			}
			remove {
				_rotate -= value;
			}
		}

		public void onRotate(GameObject g, RotateEventArgs e) {
			if (_rotate != null)
				_rotate(g, e);
		}
		
		
		public event DragEventHandler Drag {
			add {
				_drag += value;
			}
			remove {
				_drag -= value;
			}
		}
		
		public void onDrag(GameObject g, DragEventArgs e) {
			if (_drag != null)
				_drag(g, e);
		}
		
		public event ManipulateHandler Manipulate {
			add {
				_manipulate += value;
			}
			remove {
				_manipulate -= value;
			}
		}
		
		public void onManipulate(GameObject g, ManipulateEventArgs e) {
			if (_manipulate != null)
				_manipulate(g, e);
		}
		
		public event FlickHandler Flick {
			add {
				_flick += value;
			}
			remove {
				_flick -= value;
			}
		}
		
		public void onFlick(GameObject g, FlickEventArgs e) {
			if (_flick != null)
				_flick(g, e);
		}
		#endregion
	}
}
