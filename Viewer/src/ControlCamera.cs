/*
 * Orbits the camera around RelativePoint in response to touch gestures. A drag sets yaw and pitch
 * speeds that Update applies every frame while the finger is down. After release the yaw keeps
 * turning and slows by 5% per frame. A pinch moves the camera toward or away from the pivot within
 * a distance range. Update does nothing while CommonVariables.isControlCameraUpdate is false, but
 * the gesture handlers still run. Taps in model state and long presses are passed on to the
 * SmartCrystalControl found on Initial_All.
 */
using UnityEngine;
/*******************************************************************
 * 功能：控制摄像机状态转移（PPT主界面的终极隐藏状态）
********************************************************************/
public class ControlCamera : MonoBehaviour {
	public GameObject RelativePoint;
	public GameObject Plane_Set;
	private SmartCrystalControl mSmartCrystalControl;
	bool isRotating = false;
	bool isPinching = false;
	float mainSpeedX = 0f;
	float mainSpeedY = 0f;
	bool rotateDirection = false;
	bool beginSlowAction = false;
	float Acceleration = 0.05f;
	float angleCounter;//减少y轴范围

	Vector3 pitchAxis;
	Vector3 cameraPosition;
	
	float beginDistance;//计算拉伸开始距离

	
	// Use this for initialization
	void Start ()
	{
		pitchAxis = new Vector3(0,0,0);
		angleCounter = 0;
		beginDistance = 0;
		mSmartCrystalControl = GameObject.Find ("Initial_All").transform.GetComponent<SmartCrystalControl>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (CommonVariables.isControlCameraUpdate)
		{
			if (isRotating && !isPinching)
			{
				transform.RotateAround(RelativePoint.transform.position, Vector3.up, mainSpeedX);
				// angleCounter sums the pitch applied so far. Beyond ±12 only steps back toward
				// zero are allowed: at 12.5 a positive speed is ignored, but a negative one still
				// applies.
				if (!(angleCounter > 12 && mainSpeedY > 0) && !(angleCounter < -12 && mainSpeedY < 0)){
					// A horizontal axis perpendicular to the line of sight to the pivot, so
					// rotating about it tilts the camera up or down.
					pitchAxis = Vector3.Cross(Vector3.up, RelativePoint.transform.position - transform.position);
					transform.RotateAround(RelativePoint.transform.position, pitchAxis, mainSpeedY);
					angleCounter+=mainSpeedY;
				}
			}
			// Inertia: each frame the yaw speed loses 5% of its size (10, 9.5, 9.03 degrees). The
			// last branch ends it once the speed is zero or its sign no longer matches
			// rotateDirection.
			if (beginSlowAction && rotateDirection && mainSpeedX > 0){
				mainSpeedX -= Mathf.Abs(mainSpeedX) * Acceleration;
				transform.RotateAround(RelativePoint.transform.position, Vector3.up, mainSpeedX);
			}
			else if(beginSlowAction && !rotateDirection && mainSpeedX < 0)
			{
				mainSpeedX += Mathf.Abs(mainSpeedX) * Acceleration;
				transform.RotateAround(RelativePoint.transform.position, Vector3.up, mainSpeedX);
			}
			else if(beginSlowAction)
			{
				beginSlowAction = false;
				mainSpeedX = 0f;
			}		
		}	
	}

	void OnEnable()
	{
		// Each handler added here is removed in OnDisable, so a disabled camera receives no
		// gestures.
		FingerGestures.OnFingerDragBegin += OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += OnFingerDragEnd;
		FingerGestures.OnPinchBegin += OnPinchBegin;
		FingerGestures.OnPinchMove += OnPinchMove;
		FingerGestures.OnPinchEnd += OnPinchEnd;
		FingerGestures.OnFingerTap += OnFingerTap;//处理每帧之内的手指触摸
		FingerGestures.OnFingerLongPress += OnFingerLongPress;//处理长按智能水晶，弹出菜单
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= OnFingerDragEnd;
		FingerGestures.OnPinchBegin -= OnPinchBegin;
		FingerGestures.OnPinchMove -= OnPinchMove;
		FingerGestures.OnPinchEnd -= OnPinchEnd;	
		FingerGestures.OnFingerTap -= OnFingerTap;
		FingerGestures.OnFingerLongPress -= OnFingerLongPress;//处理长按智能水晶，弹出菜单
	}
	
	
	void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		isRotating = true;
		// A new drag stops the inertia of the last one.
		beginSlowAction = false;
	}
	
	void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		// The last move's delta sets speeds that are applied every frame until the next move or
		// release. An 80 px move gives 10 degrees of yaw per frame, and a 20 px move up gives −1
		// degree of pitch.
		mainSpeedX = delta.x / 8f;
		mainSpeedY = (-delta.y / 20f);
		if (mainSpeedX > 0){
			rotateDirection = true;
		}else{
			rotateDirection = false;
		}
	}
	
	void OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
		isRotating = false;
		if (!isPinching)
		{
			// A drag that ends while pinching leaves no inertia.
			beginSlowAction = true;
		}
	}
	
	void OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		isPinching = true;
		beginDistance = Vector2.Distance(fingerPos1, fingerPos2);
	}
	
	void OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		//控制拉远拉近的程度
		float pinchScale = Vector2.Distance(fingerPos1, fingerPos2) / beginDistance;
		// beginDistance is reset at the end of each move, so pinchScale is relative to the
		// previous move. At 6 units from the pivot, fingers moving from 100 to 110 px apart give a
		// scale of 1.1 and move the camera 0.6 toward the pivot. Any move that would end closer
		// than 3 while zooming in, or farther than 10 while zooming out, is skipped.
		cameraPosition = RelativePoint.transform.position - transform.position;
		float newDistance = (cameraPosition - (Vector3.Normalize(cameraPosition)* cameraPosition.magnitude * (pinchScale - 1))).magnitude;
		if ((newDistance < 3 && pinchScale>1) || (newDistance > 10 && pinchScale<1)){}
		else{
			transform.position = transform.position + Vector3.Normalize(cameraPosition)* cameraPosition.magnitude * (pinchScale - 1);
		}
		beginDistance = Vector2.Distance(fingerPos1, fingerPos2);
	}
	
	void OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		isPinching = false;
	}
	
	void OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
	{
		if (CommonVariables.PPTStatus == showStatus.modelState)
		{
			mSmartCrystalControl.CheckShapeChanging(fingerPos);
			mSmartCrystalControl.CheckWipeOffCircle(fingerPos);
		}
	}
	
	void OnFingerLongPress(int fingerIndex, Vector2 fingerPos)
	{
		if (!CommonVariables.isSmartCrystalOn)
		{
			CommonVariables.bigPointPosition = fingerPos;
			mSmartCrystalControl.IsLongPressCrystal = true;
			mSmartCrystalControl.CrystalMenuOut(2);
		}
	}
	
}
