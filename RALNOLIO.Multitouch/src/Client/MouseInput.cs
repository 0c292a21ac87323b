/*
 * Turns mouse button and movement callbacks into one synthetic touch point, shared through a
 * single instance. The Handle methods update position and action, and GetMouseTouchData packs them
 * into a six-int record and then advances the action, so a press is reported once and afterwards
 * as moves.
 */
using RALNOLIO.Multitouch;

namespace RALNOLIO.Multitouch.Client
{
    public class MouseInput
    {
				public bool EnableMouseInput { get; set; }

        public bool IsValidTouch
        {
            get; private set;
        }

        public int MouseAction//取值为[0,2], 表示三种鼠标事件
        {
            get; private set;
        }

        public bool IsMouseDown
        {
            get; private set;
        }

        public int MouseDownX
        {
            get; private set;
        }
        public int MouseDownY
        {
            get; private set;
        }

        public long MouseDownFrame { get; private set; }


        public int CurrMouseX
        {
            get; private set;
        }
        public int CurrMouseY
        {
            get; private set;
        }

				private static MouseInput _Instance;
				public static MouseInput Instance
				{
						get {
								if (_Instance == null) {
										_Instance = new MouseInput ();
								}
								return _Instance;
						}
				}


				private MouseInput() {
						EnableMouseInput = true;
				}

				public void Init()
				{
						MouseDownX = MouseDownY = 0;
						CurrMouseX = CurrMouseY = 0;
						// -10000 can never equal a frame ID, because TouchEntry counts frames up
						// from 0. Init must run before use.
						MouseDownFrame = -10000;
						IsValidTouch = IsMouseDown = false;
				}

				public void Dispose()
				{

				}

				public void TestIsValidTouch()
				{

				}

				/// <summary>
				/// The layout is ID (TouchOptions.MOUSE_TOUCH_ID, 32), action, x, y, then width and
				/// height fixed at 25. This matches the parameter order of
				/// TouchEntry.UpdateTouchEntry.
				/// </summary>
				public int[] GetMouseTouchData()
				{
						int[] tempBlob = new int[6];
						tempBlob [0] = TouchOptions.MOUSE_TOUCH_ID;
						tempBlob [1] = MouseAction;
						tempBlob [2] = CurrMouseX;
						tempBlob [3] = CurrMouseY;
						tempBlob [4] = 25;
						tempBlob [5] = 25;

						
						// After a down, each later call reports a move until HandleMouseUp sets
						// TouchUp.
						if (MouseAction == (int)TouchAction.TouchDown) {
								MouseAction = (int)TouchAction.TouchMove;
						}
						else if (MouseAction == (int)TouchAction.TouchUp) {
								IsValidTouch = false;
						}

						return tempBlob;
				}

    

				internal void HandleMouseDown(int xx, int yy)
				{
						// A down while the button is already held is ignored, so the position and
						// frame of the first press are kept.
						if (!IsMouseDown) {
								MouseDownX = xx;
								MouseDownY = yy;
								CurrMouseX = xx;
								CurrMouseY = yy;
								IsValidTouch = false;
								IsMouseDown = true;
								MouseAction = (int)TouchAction.TouchDown;
								MouseDownFrame = TouchEntry.CurrFrameID;
						}
				}

				internal void HandleMouseMove(int xx, int yy)
				{
						CurrMouseX = xx;
						CurrMouseY = yy;
				}


				private bool IsTrueTouchPointExist()
				{
						return false;
				}

				internal void HandleMouseUp(int xx, int yy)
				{
						CurrMouseX = xx;
						CurrMouseY = yy;
						IsMouseDown = false;
						MouseAction = (int)TouchAction.TouchUp;
				}
		}
}
