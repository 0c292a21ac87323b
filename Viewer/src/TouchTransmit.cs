/*
 * Routes every gesture from the global gesture library to the touch components on the same object,
 * choosing targets from the shared display state in CommonVariables.PPTStatus and the flags
 * canTransmitTouch and isComment. Handlers are attached in OnEnable and detached in OnDisable,
 * while Start collects the component references they use. Drags drive the menu, the rotating
 * ribbon, panning in zoom mode, comment strokes and wall rotation; taps run GUI checks, then
 * status changes, paging, comment tools and shape changes; pinches enter and leave zoom mode;
 * swipes turn pages or scroll the wall. Update starts pen comments when a pen appears, ends a
 * pinch once all fingers lift and rebuilds the page packet whenever the shown page changes.
 */
using UnityEngine;
using System.Collections;

/*
 * 
 * 触摸事件处理
 * 时间：2013-09-24
 * 
 */
public class TouchTransmit : MonoBehaviour {
	#region Create Object

	private RotatingRibbonTouch		mRotateTouch;

	private ShowingPlaneTouch		mShowTouch;

	private ZoomingStateTouch		mZoomTouch;

	private CreateObjects			mCreateObjects;

	private ChangeShape				mChangeShape;

	private SmartCrystalControl		mSmartCrystalControl;

	private MenuTouch				mMenuTouch;

	private GUITouch mGUITouch;

	private DrawLine mDrawLine;

	private ControlComment mControlComment;
	#endregion


	#region Private Field

	private Vector2					dragBeginPosition;

	private Vector3					animBeginPosition;
	
	/// <summary>
	/// Set to the finger position at drag start and again on every drag move while a pinch is
	/// active; other code may also set it.
	/// </summary>
	private Vector3					pinchBeginPosition;

	private string debugTxt;

	/// <summary>
	/// Last page number a packet was built for; seeding it in Start means the initial page builds
	/// none.
	/// </summary>
	private int copyShowPPTNumber;
	#endregion

	#region Public Field

	public Vector2 DragBeginPosition {
		get { return dragBeginPosition; }
	}

	public Vector3 AnimBeginPosition {
		get { return animBeginPosition; }
	}

	public Vector3 PinchBeginPosition {
		get{ return pinchBeginPosition;	}
		set{ pinchBeginPosition = value;}
	}

	#endregion


	// 初始化
	void Start () {
		mChangeShape 					= GetComponent<ChangeShape>();
		mRotateTouch					= GetComponent<RotatingRibbonTouch>();
		mShowTouch						= GetComponent<ShowingPlaneTouch>();
		mZoomTouch						= GetComponent<ZoomingStateTouch>();
		mGUITouch						= GetComponent<GUITouch>();
		mMenuTouch						= GetComponent<MenuTouch>();
		mControlComment = GetComponent<ControlComment>();
		// Needs an object named "Initial_All" in the scene, and the other components must sit on
		// this same object.
		mSmartCrystalControl			= GameObject.Find("Initial_All").transform.GetComponent<SmartCrystalControl>();

		copyShowPPTNumber = CommonVariables.showingPlaneNum;
	}

	#region 注册和销毁触摸事件
	void OnEnable()
	{
		FingerGestures.OnFingerDragBegin    += OnFingerDragBegin;
		FingerGestures.OnFingerDragMove     += OnFingerDragMove;
		FingerGestures.OnFingerDragEnd      += OnFingerDragEnd;
		FingerGestures.OnFingerTap    		+= OnFingerTap;
		FingerGestures.OnFingerLongPress	+= OnFingerLongPress;
		
		
		FingerGestures.OnFingerMoveBegin  	+= OnFingerMoveBegin;
		FingerGestures.OnFingerMove			+= OnFingerMove;
		FingerGestures.OnFingerMoveEnd		+= OnFingerMoveEnd;
		FingerGestures.OnPinchBegin			+= OnPinchBegin;
		FingerGestures.OnPinchMove			+= OnPinchMove;
		FingerGestures.OnPinchEnd			+= OnPinchEnd;
		// 2013-11-08:两指轻点
		FingerGestures.OnTwoFingerTap		+= OnTwoFingerTap;
		FingerGestures.OnFingerSwipe 		+= OnFingerSwipe;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin	-= OnFingerDragBegin;
		FingerGestures.OnFingerDragMove		-= OnFingerDragMove;
		FingerGestures.OnFingerDragEnd		-= OnFingerDragEnd;
		FingerGestures.OnFingerTap			-= OnFingerTap;
		FingerGestures.OnFingerLongPress	-= OnFingerLongPress;
		
		
		FingerGestures.OnFingerMoveBegin  	-= OnFingerMoveBegin;
		FingerGestures.OnFingerMove			-= OnFingerMove;
		FingerGestures.OnFingerMoveEnd		-= OnFingerMoveEnd;
		FingerGestures.OnPinchBegin			-= OnPinchBegin;
		FingerGestures.OnPinchMove			-= OnPinchMove;
		FingerGestures.OnPinchEnd			-= OnPinchEnd;
		FingerGestures.OnTwoFingerTap		-= OnTwoFingerTap;
		FingerGestures.OnFingerSwipe 		-= OnFingerSwipe;	
	}
	#endregion
	
	bool IsFirstFinger(int fingerIndex)
	{
		// True when the gesture library reports this finger's down order as 0, so single-finger
		// actions ignore extra fingers.
		return FingerGestures.Instance.GetDownIndex(fingerIndex) == 0;
	}


	#region Drag Event

	void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{

		// 菜单移动
		if (mGUITouch.IsOut && IsFirstFinger(fingerIndex))
		{
			// The menu drag runs even while canTransmitTouch is off.
			mMenuTouch.InitMenuMove();
		}


		if (CommonVariables.canTransmitTouch)
		{
			dragBeginPosition = fingerPos;
			pinchBeginPosition = fingerPos;


			if (CommonVariables.PPTStatus == showStatus.rotatingRibbon && IsFirstFinger(fingerIndex))
			{
				mRotateTouch.IsRotating = true;
				mRotateTouch.StartRebound = false;
				mRotateTouch.EndRebound = false;
			}
			
			// Records where the zoomed plane was so the pan can be measured from it, and clears
			// the previous pan distance.
			if (CommonVariables.PPTStatus == showStatus.zoomingState && CheckComment() && IsFirstFinger(fingerIndex))
			{
				animBeginPosition = mShowTouch.AnimGameObject.transform.position;
				mZoomTouch.MoveDistance = Vector2.zero;
				mZoomTouch.InitPinchMoving();
			}

			// 批注功能
			if (CommonVariables.isComment)
			{
				// 创建一个新线
				mControlComment.CreateNewDrawLine(fingerIndex);

				// 这里记录一下Begin位置到End位置的所有经过的点
				System.Collections.Generic.Queue<Vector2> tmpHistoryPath = FingerGestures.Instance.GetHistoryPath(fingerIndex);
				// Points the finger passed before the drag was recognized are added to the new
				// stroke, but only when the first of them lies on the shown plane.
				if (tmpHistoryPath.Count > 0)
				{
					Vector2 firstPoint = tmpHistoryPath.Peek();
					if (PQUtility.IsHitedPlane(firstPoint, mShowTouch.AnimGameObject, "Main Camera_for_Flyout plane", "Plane_Anim"))
					{
						foreach (Vector2 pathPoint in tmpHistoryPath)
						{
							// Screen points become world points at depth 15 in front of the bottom
							// UI camera.
							Vector3 worldPoint = GameObject.Find("bottom ui Camera").camera.ScreenToWorldPoint(new Vector3(pathPoint.x, pathPoint.y, 15));
							mControlComment.getCurrentComponent(fingerIndex).points.Add(worldPoint);
						}
					}
				}
			}

			if (CommonVariables.PPTStatus == showStatus.combineState)
			{
				mChangeShape.BeginRotateTheWall();
			}
		}


	}

	void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{

		// 移动菜单
		if (mGUITouch.IsOut && IsFirstFinger(fingerIndex))
		{
			bool isHited = PQUtility.IsHitedGameObject(fingerPos, "Select_PPT_Plane_reference", "bottom ui Camera", "GUI_Background");
			if (isHited)
			{
				mMenuTouch.DragTheMenu(delta);
			}
		}

		if (CommonVariables.canTransmitTouch)
		{
			// 判断在Hit到某一PPT页面时
			if (CommonVariables.PPTStatus == showStatus.rotatingRibbon && IsFirstFinger(fingerIndex))
			{
				// Ribbon speed follows horizontal movement: a delta.x of 50 sets MainSpeed to half
				// of multipleSpeed, and a positive speed sets RotateDirection false.
				mRotateTouch.MainSpeed = mRotateTouch.multipleSpeed * delta.x / 100f;

				if (mRotateTouch.MainSpeed > 0)
				{
					mRotateTouch.RotateDirection = false;
				}
				else
				{
					mRotateTouch.RotateDirection = true;	
				}
			}
			
			if (mZoomTouch.IsPinch)
			{
				pinchBeginPosition = fingerPos;
			}
			
			// Panning is skipped during a pinch and for any single move of 500 pixels or more on
			// either axis.
			if (CommonVariables.PPTStatus == showStatus.zoomingState && CheckComment()
				&& !mZoomTouch.IsPinch && IsFirstFinger(fingerIndex) && Mathf.Abs(delta.x) < 500 && Mathf.Abs(delta.y) < 500)
			{
				mZoomTouch.PinchMoveing(fingerPos, delta);
			}

			// 判断当处于墙壁转动时
			if (CommonVariables.PPTStatus == showStatus.combineState && IsFirstFinger(fingerIndex))
			{
				mChangeShape.RotateTheWall(delta);
			}
			

			// 判断正在批注时要做的事情
			if (CommonVariables.isComment)
			{
				// Stroke points are collected only while the finger is over the shown plane.
				if (PQUtility.IsHitedPlane(fingerPos, mShowTouch.AnimGameObject, "Main Camera_for_Flyout plane", "Plane_Anim"))
				{
					Vector3 worldPoint = GameObject.Find("bottom ui Camera").camera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, 15));
					mControlComment.getCurrentComponent(fingerIndex).points.Add(worldPoint);
				}
			}

			if (CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.zoomingState)
			{
				// When a pen comment is active and the pen is no longer detected, comment mode
				// ends; Update starts it again when a pen returns.
				if (!FingerGestures.Instance.IsPenExist() && CommonVariables.isComment && CommonVariables.isPenComment)
				{
					CommonVariables.isComment = false;
					mControlComment.StopPaint();
				}
			}

		}

	}

	void OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
		// 菜单移动
		if (mGUITouch.IsOut && IsFirstFinger(fingerIndex))
		{
			// Lets the menu keep moving and slow down after release.
			mMenuTouch.BeginSlowAction = true;
			mMenuTouch.ExitMenuMove();
		}


		if (CommonVariables.canTransmitTouch)
		{
			if (CommonVariables.PPTStatus == showStatus.rotatingRibbon && IsFirstFinger(fingerIndex))
			{
				// Hands the ribbon over to its slow-down motion.
				mRotateTouch.BeginSlowAction = true;
				mRotateTouch.IsRotating = false;
			}
			
			if (CommonVariables.PPTStatus == showStatus.zoomingState && CheckComment() && IsFirstFinger(fingerIndex))
			{
				mZoomTouch.ExitPinchMoving();
			}
			
			// 判断dragEnd时墙壁的转向
			if (CommonVariables.PPTStatus == showStatus.combineState)
			{
				mChangeShape.EndRotateTheWall();
			}
		}

	}


	#endregion

	/// 轻点触控事件
	void OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
	{
		// 开始硬件设备的触发
		if (CommonVariables.usbDeviceMonitor != null && (CommonVariables.canTransmitTouch || CommonVariables.isUSBMenuOut))
		{
			// The USB monitor is started on every tap while input is allowed or the USB menu is
			// out.
			CommonVariables.usbDeviceMonitor.StartDevice(fingerPos);	
		}

		// 首先检查GUI位置
		mGUITouch.CheckQuit(fingerPos);

		mGUITouch.CheckMinimize(fingerPos);

		// Quit, minimize and activate are checked on every tap regardless of canTransmitTouch;
		// reload only when no reload is running and input is allowed.
		if (!CommonVariables.isReloading && CommonVariables.canTransmitTouch)
		{
			mGUITouch.CheckReload(fingerPos);
		}

		mGUITouch.CheckActivate(fingerPos);

		if (CommonVariables.canTransmitTouch)
		{
			mGUITouch.CheckClear(fingerPos);
		}
		

		if (CommonVariables.canTransmitTouch)
		{		
			// 判断在Hit到某一PPT页面时，显示出该PPT
			if (!CommonVariables.isReloading && IsFirstFinger(fingerIndex))
			{
				// This may change PPTStatus, and the checks below read the status after it.
				mShowTouch.ChangeStatusToShow(fingerPos);
			}
			
			// Page buttons respond only while a plane is shown and no comment blocks the tap.
			if (CommonVariables.PPTStatus == showStatus.showingPlane && CheckComment())
			{
				mGUITouch.CheckNextPage(fingerPos, false);
				mGUITouch.CheckPreviousPage(fingerPos, false);
			}

			// 批注功能的两个状态
			if (CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.zoomingState)
			{
				mControlComment.CheckStartPaint(fingerPos);
				mControlComment.CheckSelectColor(fingerPos);
				mControlComment.CheckPaintColor(fingerPos);
				mControlComment.CheckPaintWidth(fingerPos);
				mControlComment.CheckPaintUndo(fingerPos);
				mControlComment.CheckPaintCleanAll(fingerPos);
				mControlComment.CheckPaintSnapShot(fingerPos);
			}


			
			// 若执行形状的改变
			if (CommonVariables.PPTStatus != showStatus.showingPlane && CommonVariables.PPTStatus != showStatus.zoomingState)
			{
				// Shape buttons are checked only outside the plane-showing and zoom states.
				mSmartCrystalControl.CheckShapeChanging(fingerPos);
			}

			mSmartCrystalControl.CheckWipeOffCircle(fingerPos);
			
			// 判断退出ZoomInPPT状态
			if (CommonVariables.PPTStatus == showStatus.zoomingState && CheckComment())
			{
				mZoomTouch.CheckExitZoomState(fingerPos);
			}
		}
		
	}
	
	/// 运用PinchEvent实现双指缩放
	/* param1 = finger 1; param2 = finger 2*/
	void OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if (CommonVariables.canTransmitTouch)
		{
			if (CommonVariables.PPTStatus == showStatus.showingPlane && CheckComment())
			{
				// A pinch on a shown plane switches to zoom mode, hides both arrows and blocks
				// them, so the next condition also passes and zooming starts at once.
				CommonVariables.PPTStatus = showStatus.zoomingState;
				
				PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), false);
				PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), false);
				
				CommonVariables.isAllowArrow = false;
			}


			if (CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.zoomingState)
			{
				if (CheckComment())
				{
					mZoomTouch.InitToZoomState(fingerPos1, fingerPos2);
				}
			}
		}
	}

	#region PinchEvent for Zooming state
	/* param1 = finger 1; param2 = finger 2*/
	void OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		if (CommonVariables.canTransmitTouch)
		{
			// Zooming follows the fingers only after InitToZoomState has set IsPinch.
			if (CommonVariables.PPTStatus == showStatus.zoomingState && mZoomTouch.IsPinch && CheckComment())
			{			
				mZoomTouch.ZoomingThePlane(fingerPos1, fingerPos2);
			}
		}
	}

	/* param1 = finger 1; param2 = finger 2*/
	void OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if (CommonVariables.canTransmitTouch)
		{
			if (CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.zoomingState)
			{
				if (CheckComment())
				{
					mZoomTouch.ExitZoomingState();
				}
			}
		}
	}
	#endregion

	/// 长按姿势，招出粒子相关菜单
	void OnFingerLongPress(int fingerIndex, Vector2 fingerPos) 
	{
		if (CommonVariables.canTransmitTouch)
		{
			// The crystal menu opens at the press point only when it is not already on.
			if (!CommonVariables.isSmartCrystalOn)
			{
				// 长按出菜单绑定相应的大点点位置
				CommonVariables.bigPointPosition 	= fingerPos;
				
				mSmartCrystalControl.IsLongPressCrystal = true;
				mSmartCrystalControl.CrystalMenuOut(2);
			}
		}
	}

	/// 两指轻触
	void OnTwoFingerTap(Vector2 fingerPos, int tapCount)
	{
		
	}



	void OnFingerMove(int fingerIndex, Vector2 fingerPos) {}
	void OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos) {}  
	void OnFingerMoveEnd(int fingerIndex, Vector2 fingerPos) {}



	void OnFingerSwipe(int fingerIndex, Vector2 fingerPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		if (CommonVariables.canTransmitTouch)
		{
			// 这里是在展示PPT的状态下的翻页效果
			if (CommonVariables.PPTStatus == showStatus.showingPlane && IsFirstFinger(fingerIndex) && CheckComment())
			{
				// Flicks faster than 400 set a previous-page (right) or next-page (left) request
				// flag rather than turning pages directly.
				if (direction == FingerGestures.SwipeDirection.Right && velocity > 400)
				{
					CommonVariables.isRemoteControlPrePage = true;
				}
				
				if (direction == FingerGestures.SwipeDirection.Left && velocity > 400)
				{
					CommonVariables.isRemoteControlNextPage = true;
				}			
			}

			if (CommonVariables.PPTStatus == showStatus.combineState && IsFirstFinger(fingerIndex))
			{
				// Up scrolls the wall forward only when 12 planes show and pictures remain beyond
				// them; with first picture 1 and 20 pictures, 20 > 12 allows it.
				if (direction == FingerGestures.SwipeDirection.Up && velocity > 400 && CommonVariables.wallPlaneNumberNow == 12)
				{
					if (CommonVariables.picNumber > (CommonVariables.pictureNoOnFirstPlane + 11))
					{
						// Touch routing is turned off before the wall animation and stays off
						// until something sets the flag back.
						CommonVariables.canTransmitTouch = false;
						mChangeShape.ChangeToCircle1_Itween(2);
					}
				}

				if (direction == FingerGestures.SwipeDirection.Down && velocity > 400)
				{
					// Down scrolls back unless the first plane already shows picture 1.
					if (CommonVariables.pictureNoOnFirstPlane != 1)
					{
						CommonVariables.canTransmitTouch = false;
						mChangeShape.ChangeToCircle1_Itween(3);
					}
				}				
			}
				

		}
	}

	/// 判断是否处于批注状态，与非PPT模式下的暂时互斥
	private bool CheckComment()
	{
		// True when comment mode is off, or when it is a pen comment with no pen present; paging,
		// zoom and pan run only then, so a finger drawing in comment mode gives false.
		if (!CommonVariables.isComment || (CommonVariables.isPenComment && !FingerGestures.Instance.IsPenExist()))
		{
			return true;
		}
		return false;
	}


	void Update()
    {
		if (CommonVariables.canTransmitTouch)
		{
			if (CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.zoomingState)
			{
				// A detected pen starts pen commenting automatically.
				if (!CommonVariables.isComment && FingerGestures.Instance.IsPenExist())
				{
					mControlComment.StartPaint();
					CommonVariables.isPenComment = true;
				}
			}
			
			// 用于双指触屏滑动结束后退出缩放状态
			if (CommonVariables.PPTStatus == showStatus.zoomingState 
				&& mZoomTouch.IsPinch
				&& FingerGestures.Touches.Count == 0)
			{
				// Leaves zoom mode once no touches remain while still marked as pinching,
				// alongside the exit done in OnPinchEnd.
				mZoomTouch.ExitZoomingState();
			}

			if (copyShowPPTNumber != CommonVariables.showingPlaneNum)
			{
				// Runs only while touch routing is on, so a page change made while it is off is
				// packed once routing resumes.
				CommonVariables.pptPagePacket = AsynchronousSocket.GeneratePacket("PPTPAGE-", CommonVariables.showingPlaneNum);
				copyShowPPTNumber = CommonVariables.showingPlaneNum;
			}
		}

    }

}
