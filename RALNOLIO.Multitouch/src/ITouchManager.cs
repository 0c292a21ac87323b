namespace RALNOLIO.Multitouch
{
	/// <summary>
	/// Interface for touch manager like TUIO or TouchLib
	/// </summary>
	public interface ITouchManager
	{

		/// <summary>
		/// This function is called when a touch point is added.
		/// </summary>
		/// <param name="e">all the touch point info</param>
		void onTouchDown(TouchEventArgs e);

		/// <summary>
		/// This function is called when a touch point is moving.
		/// </summary>
		/// <param name="e">all the touch point info</param>
		void onTouchMove(TouchEventArgs e);

		/// <summary>
		/// This function is called when a touch point is removed.
		/// </summary>
		/// <param name="e">all the touch point info</param>
		void onTouchUp(TouchEventArgs e);

		/// <summary>
		/// This function is called at the end of a touch frame.
		/// In prectice, use can invode multiple functions from multiple objects 
		/// before the end of a touch frame.
		/// </summary>
		void onTouchFrameEnd();


		#region Ratio Property
		/// <summary>
		/// ResolutionX/Y indicates how the touchpoint slopes, if you move one horizontal pixel，
		/// how many distance it moves vertically.
		/// </summary>
		float ResolutionX { get; set; }
		/// <summary>
		/// Paired with ResolutionX; both are settable so an implementation can change them at
		/// runtime.
		/// </summary>
		float ResolutionY { get; set; }

		/// <summary>
		/// Physical screen size, kept apart from the resolution ratios.
		/// </summary>
		float PhysicalScreenWidth { get; set; }
		float PhysicalScreenHeight { get; set; }
		#endregion
	}
}
