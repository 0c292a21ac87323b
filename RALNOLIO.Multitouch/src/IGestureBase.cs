using System.Linq;
using RALNOLIO.Multitouch;

namespace RALNOLIO.Multitouch
{
	/// <summary>
	/// Interface for all touch gesture
	/// </summary>
	public interface IGestureBase
	{
		/// <summary>
		/// touch manager is a utils class to manage touch points that are captured.
		/// only touch points that are in list Manager.TouchIDs are valid.
		/// </summary>
		TouchManager Manager {
			// Only ids in Manager.TouchIDs are treated as valid touch points.
			get;
		}

		/// <summary>
		/// the callback the receives touchDown event from mutlitouch server
		/// </summary>
		/// <param name="e">all the touch point info.</param>
		void TouchDownHandler(TouchEventArgs e);

		/// <summary>
		/// the callback the receives touchMove event from mutlitouch server
		/// </summary>
		/// <param name="e">all the touch point info.</param>
		void TouchMoveHandler(TouchEventArgs e);

		/// <summary>
		/// the callback the receives touchUp event from mutlitouch server
		/// </summary>
		/// <param name="e">all the touch point info.</param>
		void TouchUpHandler(TouchEventArgs e);
	}
}
