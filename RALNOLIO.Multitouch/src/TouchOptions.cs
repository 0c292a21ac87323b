/*
 * Process-wide tuning values for touch input, the server connection and gesture recognition, read
 * directly by the rest of the library. Public fields can be changed at any time and take effect
 * wherever they are next read.
 */
using System;

namespace RALNOLIO.Multitouch
{
		public static class TouchOptions
		{
				internal const int TOUCH_COUNT_UPPERLIMIT = 32; //最大32个物理点
				/// <summary>
				/// Equal to the physical limit of 32, so the mouse takes ID 32, and physical points
				/// plus the mouse give the limit of 33 below.
				/// </summary>
				internal const int MOUSE_TOUCH_ID = TOUCH_COUNT_UPPERLIMIT; //鼠标点ID

				internal const int INPUT_COUNT_UPPERLIMIT = 33; //最大物理+鼠标33个点

				public static void SetMaxTouchCount (uint count)
				{
						// Accepts 1 through 33: SetMaxTouchCount(33) succeeds, while 0 or 34
						// throws.
						if (count > 0 && count <= INPUT_COUNT_UPPERLIMIT) {
								MaxTouchCount = count;
						}
						else {
								throw new Exception ("param: [ count ] is out of range.");
						}
				}

				internal const int TimePerFrame = 15;
				public static string IP_Address = "127.0.0.1";
				internal static int Port = 21555;

				public static bool Mouse2Touch = true;
				internal static uint MaxTouchCount = INPUT_COUNT_UPPERLIMIT;

				internal static int MEANTIMETHRESHOLD = 30;

				public static int NoneInputTimeSpan = 30;//没有输入的时间间隔, 在此时间间隔后自动清除缓存
				internal static bool IsDoubleClickEnabled = true;

				public static int ClickDistThreshold = 40;

				internal static int PauseFrameThreshold = 10;
				public static int ClickFrameThreshold = 15;
				internal static int MultiClickFrameThreshold = 15;

				internal static int MultiTouchCount = 3;

				//在开始触碰之后, 需要延时多少帧才触发gesture识别.
				//independly for each TouchPoint.
				public static long DelayRecognizeFrameCount = 2;

				public static int MoveDistThreshold = 1;

				public static int TimeSpanMove_FrameSpan = 10;
				public static int TimeSpanMove_DistThreshold = 10;

				/// <summary>
				/// MTSocketServer.GetRequestString sends type 2 for RQST_RAWDATA_ALL and 1 for
				/// anything else.
				/// </summary>
				public static Client.ConnectRequestType Request = Client.ConnectRequestType.RQST_RAWDATA_ALL;

				internal static MTInputMode InputMode = MTInputMode.DEFAULT_MODE;

				internal static bool TO_SET_RAWDATA_RESOLUTION = false;
				public static int MAX_RAWDATA_RESOLUTION_X = 32768;
				public static int MAX_RAWDATA_RESOLUTION_Y = 32768;
		}
}
