/*
 * Moves the picture planes between a ring layout (near and far sets) and a wall layout of up to
 * twelve planes, and turns the wall when it is dragged. Each transition is a chain of iTween
 * tweens. A step starts its tweens and names the next step as the oncomplete of the last plane's
 * tween, usually sent to the object named Plane_Assy, so the steps run in order. Planes are found
 * by name (Plane_Near_i, Plane_Far_i, Plane_Wall_i) and are renamed, retagged and reparented as
 * they change sets, so each step relies on the names the step before it gave out. Shared state
 * lives in CommonVariables. isChangingShape and canTransmitTouch are set at the start of a
 * transition and set again at its end, and wallPlaneNumberNow and pictureNoOnFirstPlane choose
 * which planes and textures form the wall.
 */
using UnityEngine;

public class ChangeShape : MonoBehaviour {
	
	/// <summary>
	/// Used only by ChangeToCircle2_Itween as the running ring angle in radians. The flower
	/// branches declare a local with the same name.
	/// </summary>
	private float calculateAngle = 0f;
	/// <summary>
	/// Scratch offset that stacks collapsed planes slightly apart; it is recomputed on every loop
	/// pass.
	/// </summary>
	private float tmpNumber = 0f;
	/// <summary>
	/// Scratch per-plane tween delay in seconds, used to stagger the planes one after another.
	/// </summary>
	private float delayTime = 0f;
	
	/// <summary>
	/// Set to Plane_Assy in CircleChangeToWall; it is the object turned to line the ring up before
	/// collapsing.
	/// </summary>
	private GameObject rotatedObject;
	private GameObject Plane_Set_Wall;
	private GameObject Plane_Wall_substitution;
	private GameObject mPlane;
	private GameObject Plane_Set_Far;
	/// <summary>
	/// Plane_Set_Near and Plane_Set_Far are looked up only in CircleChangeToWall, so
	/// ChangeToCircle2_Itween needs that method to have run first.
	/// </summary>
	private GameObject Plane_Set_Near;
	private GameObject tmpGameObject;
	
	
	private RotatingRibbonTouch mRotateTouch;
	private CreateObjects mCreateObjects;
	
	/// <summary>
	/// Column k of the grid sits k units left of this x. Row offsets are computed in the layout
	/// steps.
	/// </summary>
	private Vector3 topLeftCorner;//布置成墙状态的左上角位置
	private bool isRotating = false;
	/// <summary>
	/// Degrees applied per frame rather than per second, because Update passes it without
	/// Time.deltaTime.
	/// </summary>
	private float mainSpeed = 0f;//墙的切角状态旋转速度
	private bool rotateDirection = true;//若是true，则为向左划动；否则为向右滑动
	/// <summary>
	/// Fraction of the speed removed each coasting frame, so the speed is multiplied by 0.95 per
	/// frame; for example 4, then 3.8, then 3.61.
	/// </summary>
	private float Acceleration = 0.05f;
	private bool beginSlowAction = false;
	/// <summary>
	/// Set to true by the paging branch of ChangeToCircle1_Itween and cleared by
	/// ChangeToWall3_Itween, so the wall spins during a page change.
	/// </summary>
	private bool rotateFlag = false;//默认不旋转
	/// <summary>
	/// An axis for Transform.Rotate, which by default uses the wall set's local space. (0, cos a,
	/// -sin a) has unit length and is the y axis tilted about x by a radians. The flower layout
	/// uses the plain y axis.
	/// </summary>
	private Vector3 rotateAxle;

	public bool RotateFlag{
		get{
			return rotateFlag;
		}
		set{
			rotateFlag = value;
		}
	}

	// Use this for initialization
	void Start () {
		// Both lookups read components on this same GameObject. The drag direction and the
		// plane-child and collider helpers used below come from them.
		mRotateTouch = transform.GetComponent<RotatingRibbonTouch>();
		mCreateObjects = transform.GetComponent<CreateObjects>();

		topLeftCorner = new Vector3(1.549f, 0.505f, 0f); 
		
		// GameObject.Find returns null when no active object has this name. Update checks for that
		// before touching the wall.
		Plane_Set_Wall = GameObject.Find ("Plane_Set_Wall");
		
		Plane_Wall_substitution = GameObject.Find ("Plane_Wall_substitution");

		// Same tilted axis that the non-flower layouts set again later.
		rotateAxle = new Vector3(0, 1*Mathf.Cos(0.16493362f), -1*Mathf.Sin (0.16493362f));
	}
	
	// Update is called once per frame
	void Update () {
		// All wall motion stops while the global flag is off, even if a spin or coast is in
		// progress.
		if(CommonVariables.isChangeShapeUpdate && Plane_Set_Wall != null)
		{
			if(rotateFlag)
			{
				// Steady spin of 100 degrees per second, scaled by frame time. For example, 60 fps
				// gives about 1.67 degrees per frame.
				Plane_Set_Wall.transform.Rotate(rotateAxle,100*Time.deltaTime);
			}
			if (isRotating) {
				// While dragging, the last drag speed is applied every frame. At 60 fps, a
				// mainSpeed of 2 gives 120 degrees per second.
				Plane_Set_Wall.transform.Rotate (rotateAxle, mainSpeed);
			}
			// Coasting shrinks the speed toward zero and keeps turning while its sign still
			// matches rotateDirection.
			if (beginSlowAction && rotateDirection && mainSpeed > 0) {
				mainSpeed -= Mathf.Abs(mainSpeed)*Acceleration;
				Plane_Set_Wall.transform.Rotate (rotateAxle, mainSpeed);
			} else if (beginSlowAction && !rotateDirection && mainSpeed < 0) {
				mainSpeed += Mathf.Abs(mainSpeed)*Acceleration;
				Plane_Set_Wall.transform.Rotate (rotateAxle, mainSpeed);
			} else if (beginSlowAction) {
				beginSlowAction = false;
				mainSpeed = 0f;
			}
			
		}
	}
	
	public void ToOriginalRotation()
	{
		
	}
	
	public void BeginRotateTheWall()
	{
		// Update now applies mainSpeed every frame until EndRotateTheWall.
		isRotating = true;
	}
	public void RotateTheWall(Vector2 deltaPos)
	{
		// The horizontal drag is divided by 8 and its sign is flipped. For example, deltaPos.x =
		// -16 gives mainSpeed 2 and rotateDirection true, and a drag of 0 gives false.
		mainSpeed = -deltaPos.x/8;
		
		if (mainSpeed > 0) {
			rotateDirection = true;
		} else {
			rotateDirection = false;
		}
	}
	
	public void EndRotateTheWall()
	{
		// Hands the last drag speed to the coast branch in Update, which slows it by 5% per frame.
		isRotating = false;
		beginSlowAction = true;
	}

//	圆环状态切为墙状态的效果
	public void CombineStateChanges()
	{
		
		// Touch is turned off until CombineStateChanges3_Itween turns it back on at the end of
		// this chain.
		CommonVariables.isChangingShape = true;
		CommonVariables.canTransmitTouch = false;
		
		// Step one turns the wall set to a fixed world rotation in 0.5 s, then sends
		// CombineStateChanges1_Itween to Plane_Assy.
		iTween.RotateTo(Plane_Set_Wall, iTween.Hash("rotation", new Vector3(350.44f, 0, 0), "oncomplete", "CombineStateChanges1_Itween", "oncompletetarget", GameObject.Find("Plane_Assy"),"time",0.5f));
	}
	
	void CombineStateChanges1_Itween(){
		// Each wall plane gets an equal share of 360 degrees about its local z axis. For example,
		// with 8 planes, plane 3 is turned 90 degrees after a 0.15 s delay.
		float angle = 360f/CommonVariables.wallPlaneNumberNow;
		for (int i = 1; i <= CommonVariables.wallPlaneNumberNow; i++) {
			mPlane = GameObject.Find ("Plane_Wall_" + i);
			delayTime = 0.05f*i;
			
			// Every plane gathers at the same local point, so they form a fan before they spread
			// out again.
			iTween.MoveTo (mPlane, iTween.Hash ("position", new Vector3 (0, -0.348f, 1.67f), "easetype", iTween.EaseType.linear, "islocal", true, "delay", delayTime, "time", 0.5f));
			iTween.RotateTo (mPlane, iTween.Hash ("rotation", new Vector3 (0, 0, angle*(i-1)), "delay", delayTime, "islocal", true, "time", 0.5f));
		}

		// A MoveAdd of zero only waits. With 12 planes it fires 0.6 + 0.7 = 1.3 s later, after the
		// last gather tween has ended at 0.6 + 0.5 = 1.1 s, and then calls step two.
		iTween.MoveAdd (GameObject.Find ("Plane_Assy"), iTween.Hash("amount", new Vector3 (0, 0, 0), "delay", 0.05f*CommonVariables.wallPlaneNumberNow, "oncomplete", "CombineStateChanges2_Itween", "oncompletetarget", GameObject.Find ("Plane_Assy"), "time", 0.7f));

	}

	/// <summary>
	/// Lays the planes out in the target sub-layout ToSubPPTStatus. Each branch first resets the
	/// wall set's rotation, scale and spin axis to fit that layout.
	/// </summary>
	void CombineStateChanges2_Itween(){//一排四个平面
		
		if (CommonVariables.ToSubPPTStatus == subShowStatus.normalState) {
			Plane_Set_Wall.transform.localRotation = Quaternion.Euler (new Vector3 (-9.5637f, 0, 0));
			Plane_Set_Wall.transform.localScale = new Vector3 (1, 1, 1);
			
			rotateAxle = new Vector3(0, 1*Mathf.Cos(0.16493362f), -1*Mathf.Sin (0.16493362f));
			
			int j = 0;
			int k = 0;
			int n = 0;
			for (j = 0; j < 3; j++) {
				for (k = 0; k < 4; k++) {
					// Index n fills three rows of four in reading order, so there are at most 12.
					// For example, n = 7 is row j = 1, column k = 2.
					n = j * 4 + k + 1;
					// The break here and the matching one after the inner loop stop both loops at
					// the first index past the plane count.
					if (n > CommonVariables.wallPlaneNumberNow) {
						break;
					}
					mPlane = GameObject.Find ("Plane_Wall_" + n);
					
					float intensity = 0f;
					// Rows are packed closer when showRatio is 1 or less.
					if(CommonVariables.showRatio>1f)
					{
						intensity = 1f;
					}
					else{
						intensity = 0.65f;
					}
					
					// Row y is 0.505 - intensity*0.64*j*(16/9)/showRatio. With showRatio 16/9,
					// intensity is 1, so row 1 sits 0.64 below row 0 at y = -0.135.
					iTween.MoveTo (mPlane, iTween.Hash 
							   ("position", new Vector3 (topLeftCorner.x - k, 
							topLeftCorner.y - intensity*((0.64f*j)*(16f/9f))/CommonVariables.showRatio, 
							topLeftCorner.z),"easetype",iTween.EaseType.linear,"islocal",true,
							 "time", 0.3f));
					iTween.RotateTo (mPlane, iTween.Hash ("rotation", Vector3.zero,"easetype",iTween.EaseType.linear,"islocal",true,
							   "time", 0.3f));
					// All tweens here run 0.3 s with no delay, so they end together. Only the last
					// plane's tween moves the chain on, and the others send RecoverTransmitTouch
					// to their own plane.
					if (n == CommonVariables.wallPlaneNumberNow) {
						iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "oncomplete","CombineStateChanges3_Itween","oncompletetarget",GameObject.Find("Plane_Assy"),"time",0.3f));
					} else {
						iTween.ScaleTo(mPlane,iTween.Hash("scale",new Vector3(1,1,1), "time", 0.3f,"oncomplete","RecoverTransmitTouch"));
					}
				}
				if (n > CommonVariables.wallPlaneNumberNow) {
					break;
				}
			}
		}else if (CommonVariables.ToSubPPTStatus == subShowStatus.randomState)
		{
			Plane_Set_Wall.transform.localRotation = Quaternion.Euler (new Vector3 (-9.5637f, 0, 0));
			Plane_Set_Wall.transform.localScale = new Vector3 (1, 1, 1);
			
			rotateAxle = new Vector3(0, 1*Mathf.Cos(0.16493362f), -1*Mathf.Sin (0.16493362f));
			
			for (int i = 1; i <= CommonVariables.wallPlaneNumberNow; i++) {
				
				mPlane = GameObject.Find ("Plane_Wall_" + i);
				
				// Target positions and rotations come from arrays indexed from zero, so each array
				// must hold at least wallPlaneNumberNow entries.
				iTween.MoveTo (mPlane, iTween.Hash 
							   ("position", CommonVariables.randomPlanePosition[i-1],
							"easetype",iTween.EaseType.linear,"islocal",true,
						"time", 0.3f));
				iTween.RotateTo (mPlane, iTween.Hash 
								 ("rotation", CommonVariables.randomPlaneRotation[i-1],"easetype",iTween.EaseType.linear,"islocal",true,
							"time", 0.3f));
				if (i == CommonVariables.wallPlaneNumberNow) {
					iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "oncomplete","CombineStateChanges3_Itween",
					                                     "oncompletetarget",GameObject.Find("Plane_Assy"),"time",0.3f));
				} else {
					iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "time",0.3f,"oncomplete","RecoverTransmitTouch"));
				}
			}
		}else if(CommonVariables.ToSubPPTStatus == subShowStatus.flowerState){
			Plane_Set_Wall.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
			Plane_Set_Wall.transform.localScale = new Vector3 (1.2f, 1.2f,1.2f);
			rotateAxle = new Vector3(0, 1, 0);
			
			float angle = 360f/CommonVariables.wallPlaneNumberNow;
			float calculateAngle = 0f;
			float R = 1.0f;

			for (int i = 1; i <= CommonVariables.wallPlaneNumberNow; i++) {
				
				mPlane = GameObject.Find ("Plane_Wall_" + i);
				// Planes sit on a circle of radius R at an even spacing offset by 10 degrees. For
				// example, with 12 planes, plane 2 is at 40 degrees, so it goes to (0.766, -0.5,
				// 0.643) with yaw -40.
				calculateAngle = angle*(i-1) + 10;
				Vector3 target = new Vector3(R*Mathf.Cos (calculateAngle*2*Mathf.PI/360),-0.5f,
				                             R*Mathf.Sin (calculateAngle*2*Mathf.PI/360));
				Vector3 setRotation = new Vector3(0,-calculateAngle,0);

				
				iTween.MoveTo (mPlane, iTween.Hash 
							   ("position", target,
						"easetype",iTween.EaseType.linear, "islocal",true,
						"time", 0.3f));
				iTween.RotateTo (mPlane, iTween.Hash 
								 ("rotation", setRotation,"easetype",iTween.EaseType.linear,"islocal",true,
							"time", 0.3f));
				if (i == CommonVariables.wallPlaneNumberNow) {
					iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "oncomplete","CombineStateChanges3_Itween",
					                                     "oncompletetarget",GameObject.Find("Plane_Assy"),"time",0.3f));
				} else {
					iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "time",0.3f,"oncomplete","RecoverTransmitTouch"));
				}
			}
		}
	}
	
	void CombineStateChanges3_Itween(){//切换子状态
		
		// Commits the layout chosen by the target status and ends the transition.
		CommonVariables.SubPPTStatus = CommonVariables.ToSubPPTStatus;
		CommonVariables.isChangingShape = false;
		CommonVariables.canTransmitTouch = true;
	}

//	圆环状态切为墙状态的效果
	public void CircleChangeToWall()
	{
		CommonVariables.isChangingShape = true;
		CommonVariables.canTransmitTouch = true;

		// These lookups fill the fields that ChangeToWall1_Itween and ChangeToCircle2_Itween
		// reparent planes into later.
		rotatedObject = GameObject.Find ("Plane_Assy");
		
		Plane_Set_Near = GameObject.Find ("Plane_Set_Near");
		Plane_Set_Far = GameObject.Find ("Plane_Set_Far");
		Plane_Set_Wall = GameObject.Find ("Plane_Set_Wall");
		Plane_Wall_substitution = GameObject.Find ("Plane_Wall_substitution");
		
		CommonVariables.pictureNoOnFirstPlane = 1;

		// The wall shows at most 12 pictures. For example, picNumber 30 gives 12 and picNumber 7
		// gives 7.
		CommonVariables.wallPlaneNumberNow = Mathf.Min (CommonVariables.picNumber,12);
		
		Plane_Set_Wall.transform.localPosition = new Vector3(0f,0.649f,2.943f);
		// The wall set's pose and spin axis match whichever sub-layout is current before the
		// planes arrive.
		if(CommonVariables.SubPPTStatus == subShowStatus.flowerState)
		{
			Plane_Set_Wall.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
			Plane_Set_Wall.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
			rotateAxle = new Vector3(0, 1, 0);
		}
		else{
			Plane_Set_Wall.transform.localRotation = Quaternion.Euler(new Vector3(-9.5637f,0,0));
			Plane_Set_Wall.transform.localScale = new Vector3(1,1,1);
			rotateAxle = new Vector3(0, 1*Mathf.Cos(0.16493362f), -1*Mathf.Sin (0.16493362f));
		}
		
//		调整相对转动角度
		int nearSlot = CommonVariables.picNumOnNearPlane[1];
		// Converts the near-plane slot of picNumOnNearPlane[1] from radians to degrees. Slot nearSlot
		// sits (num-1) * averageAngleNear around the ring.
		float slotAngle = ((nearSlot-1)*CommonVariables.averageAngleNear*360)/(2*Mathf.PI);

		// World-space y in degrees, which Unity reports in the range 0 to 360.
		float currentAngle = rotatedObject.transform.rotation.eulerAngles.y;
		
		// Brings the current y angle to within 180 degrees of slotAngle, so the turn below takes the
		// short way. For example, with slotAngle = 0, a y of 350 becomes -10 and the ring turns +10.
		if(currentAngle > slotAngle+180){
			currentAngle -= 360;
		}
		while(currentAngle + 180 < slotAngle)
		{
			currentAngle +=360;
		}
		
		// The turn is the negated current angle, so the ring ends at a y of 0 modulo 360.
		float angle = -currentAngle;
		
		// Tells the touch component which way the ring is turning; a zero turn counts as false.
		if (angle > 0) {
			mRotateTouch.RotateDirection = true;
		} else {
			mRotateTouch.RotateDirection = false;
		}

		// The turn runs at 150 degrees per second and takes at least 0.4 s. For example, 90
		// degrees takes 0.6 s and 30 degrees is raised from 0.2 s to 0.4 s.
		float time = Mathf.Abs(angle)/150;
		if(time<0.4f){
			time = 0.4f;
		}
		// No oncompletetarget is given, so iTween sends ChangeToWall1_Itween to the object being
		// turned, Plane_Assy.
		iTween.RotateAdd(rotatedObject, iTween.Hash("amount",new Vector3(0,angle,0),"easetype",iTween.EaseType.easeInOutQuad, "oncomplete", "ChangeToWall1_Itween", "time", time));
	}
	
	void ChangeToWall1_Itween()//close wall
	{
		
		CommonVariables.PPTStatus = showStatus.changingShape;

		// Exactly five near planes are expected. Near plane i becomes wall plane i. Plane 3, for
		// example, goes to world (-0.03, 0.03, 5.02) after a 0.15 s delay.
		for (int i=1; i<= 5; i++) {
			
			tmpNumber = 0.1f*i;
			delayTime = 0.05f*i;
			mPlane = GameObject.Find ("Plane_Near_" + i);
			iTween.MoveTo (mPlane, iTween.Hash ("position", new Vector3 (-tmpNumber/10, 0+ tmpNumber/10, 5.05f-tmpNumber/10), "easetype", iTween.EaseType.linear, "delay", delayTime, "time",0.5f));
			iTween.RotateTo (mPlane, iTween.Hash ("rotation", new Vector3(0,0,0), "delay", delayTime, "islocal",true,"time", 0.5f));
			iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (0.4f, 0.4f, 1f), "delay", delayTime, "time", 0.5f));
			// Renaming happens at once while the tweens run. The tweens hold the object itself, so
			// a later lookup by the new name finds it.
			mPlane.transform.parent = Plane_Set_Wall.transform;
			mPlane.name = "Plane_Wall_" + i;
			mPlane.tag = "Plane_Wall";
		}
		// Far plane i becomes wall plane i + 5, with longer delays so the near planes land first.
		for (int i = 1; i <= CommonVariables.farPlaneNumber; i++) {
			tmpNumber = 0.1f*i+0.5f;
			delayTime = 0.1f*i+0.25f;
			mPlane = GameObject.Find ("Plane_Far_" + i);
			// Only the last far plane continues the chain, passing type 1 to ChangeToWall2_Itween.
			// Its delay of 0.1i + 0.25 is the largest, so it finishes last. At least one far plane
			// is needed for the chain to go on.
			if(i == CommonVariables.farPlaneNumber){
				iTween.MoveTo (mPlane, iTween.Hash ("position", new Vector3 (-tmpNumber/10, 0+ tmpNumber/10, 5.05f-tmpNumber/10),
				"easetype",iTween.EaseType.linear, "delay", delayTime, "oncomplete","ChangeToWall2_Itween","oncompletetarget",GameObject.Find ("Plane_Assy"),"oncompleteparams",1,"time", 0.5f));
			}else{
				iTween.MoveTo (mPlane, iTween.Hash ("position", new Vector3 (-tmpNumber/10, 0+ tmpNumber/10, 5.05f-tmpNumber/10),
				"easetype",iTween.EaseType.linear,  "delay", delayTime, "time", 0.5f));
			}
			iTween.RotateTo (mPlane, iTween.Hash ("rotation", new Vector3(0,0,0), "delay", delayTime, "islocal",true,"time", 0.5f));
			iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (0.4f, 0.4f, 1f), "delay", delayTime, "time",0.5f,"oncomplete","RecoverTransmitTouch"));
			mPlane.transform.parent = Plane_Set_Wall.transform;
			mPlane.name = "Plane_Wall_" + (i + 5);
			mPlane.tag = "Plane_Wall";
		}
	}
	
	public void ControlPlaneChange(int type, string shape){
		
		if(type == 2){
			// Next page: for example, with picNumber 30 and the first picture at 13, this gives
			// min(12, 6) = 6 planes, and the first picture moves to 25.
			CommonVariables.wallPlaneNumberNow = Mathf.Min(12, CommonVariables.picNumber-CommonVariables.pictureNoOnFirstPlane-12+1);
			CommonVariables.pictureNoOnFirstPlane += 12;
		}
		
		if (type == 3) {
			
			// Previous page: the first picture goes back 12 and a full page of 12 planes is shown.
			// Type 1 leaves the paging untouched.
			CommonVariables.pictureNoOnFirstPlane = CommonVariables.pictureNoOnFirstPlane - 12;
			CommonVariables.wallPlaneNumberNow = 12;
			
		}
		
		// Gives the holding set the wall's orientation, so the hidden planes keep the same frame.
		Plane_Wall_substitution.transform.localRotation = Plane_Set_Wall.transform.localRotation;
		// Shown planes go to the wall set, are made visible and clickable, and take picture
		// pictureNoOnFirstPlane + i - 1. For example, a first picture of 25 gives plane 1 texture
		// index 25.
		for (int i= 1; i<= CommonVariables.wallPlaneNumberNow; i++) {
			GameObject.Find (shape+i).transform.parent = Plane_Set_Wall.transform;
			PQUtility.ToggleRenderers(GameObject.Find (shape+i).gameObject,true);
			
			if(mCreateObjects.GetPlaneChild (GameObject.Find (shape+i).gameObject).gameObject.GetComponent("BoxCollider")==null)
			{
				mCreateObjects.GetPlaneChild (GameObject.Find (shape+i).gameObject).gameObject.AddComponent("BoxCollider");
			}

			mCreateObjects.GetPlaneChild (GameObject.Find (shape+i)).renderer.material.mainTexture = CommonVariables.LoadedTexture[CommonVariables.pictureNoOnFirstPlane+i-1];
			
		}
		// All the rest of the farPlaneNumber + 5 planes are moved to the holding set, lose their
		// collider and are hidden.
		for (int i= CommonVariables.wallPlaneNumberNow+1; i<= CommonVariables.farPlaneNumber+5; i++) {
			GameObject.Find(shape+i).transform.parent = Plane_Wall_substitution.transform;

			GameObject.DestroyImmediate (mCreateObjects.GetPlaneChild (GameObject.Find (shape+i).gameObject).gameObject.GetComponent("BoxCollider"));
			
			PQUtility.ToggleRenderers(GameObject.Find (shape+i).gameObject,false);
		}
	}
	
	/// <summary>
	/// Entered with type 1 from ChangeToWall1_Itween or with 2 or 3 from ChangeToCircle1_Itween. It
	/// applies the paging first, then spreads the planes into the current SubPPTStatus layout.
	/// </summary>
	void ChangeToWall2_Itween(int type)//open wall
	{
		ControlPlaneChange(type,"Plane_Wall_");
		
		if(CommonVariables.SubPPTStatus == subShowStatus.normalState){
			#region wall
			int j = 0;
			int k = 0;
			int n = 0;
			for (j = 0; j < 3; j++) {
				for (k = 0; k < 4; k++) {
					n = j * 4 + k + 1;
					if (n > CommonVariables.wallPlaneNumberNow) {
						break;
					}
					// Planes appear one every 0.15 s for 0.2 s each, so 12 planes finish at
					// 0.15*12 + 0.2 = 2.0 s.
					delayTime = 0.15f*n;
					mPlane = GameObject.Find ("Plane_Wall_" + n);

					float intensity = 0f;
					if(CommonVariables.showRatio>1f)
					{
						intensity = 1f;
					}
					else{
						intensity = 0.65f;
					}
					// Same grid formula as in CombineStateChanges2_Itween, but with no rotation
					// tween; the planes keep the rotation they had while collapsed.
					iTween.MoveTo (mPlane, iTween.Hash 
							   ("position", new Vector3 (topLeftCorner.x - k, 
							topLeftCorner.y - intensity*((0.64f*j)*(16f/9f))/CommonVariables.showRatio, 
							topLeftCorner.z),"easetype",iTween.EaseType.linear,"islocal",true, "delay", delayTime, "time", 0.2f));
					if (n == CommonVariables.wallPlaneNumberNow) {
						iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "delay",delayTime,"oncomplete","ChangeToWall3_Itween","oncompletetarget",GameObject.Find("Plane_Assy"),"time",0.2f));
					} else {
						iTween.ScaleTo(mPlane,iTween.Hash("scale",new Vector3(1,1,1),"delay",delayTime,"time",0.2f,"oncomplete","RecoverTransmitTouch"));
					}
				}
				if (n > CommonVariables.wallPlaneNumberNow) {
					break;
				}
			}
			#endregion	
		}else if (CommonVariables.SubPPTStatus == subShowStatus.randomState)
		{
			#region random
			for (int i = 1; i <= CommonVariables.wallPlaneNumberNow; i++) {
				
				delayTime = 0.15f*i;
				mPlane = GameObject.Find ("Plane_Wall_" + i);
				
				iTween.MoveTo (mPlane, iTween.Hash 
							   ("position", CommonVariables.randomPlanePosition[i-1],
							"easetype",iTween.EaseType.linear,"islocal",true, "delay", delayTime, "time", 0.2f));
				iTween.RotateTo (mPlane, iTween.Hash 
								 ("rotation", CommonVariables.randomPlaneRotation[i-1],"easetype",iTween.EaseType.linear,"islocal",true,"delay", delayTime, "time", 0.2f));
				if (i == CommonVariables.wallPlaneNumberNow) {
					iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "delay",delayTime,"oncomplete","ChangeToWall3_Itween",
					                                     "oncompletetarget",GameObject.Find("Plane_Assy"),"time",0.2f));
				} else {
					iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "delay",delayTime,"time",0.2f,"oncomplete","RecoverTransmitTouch"));
				}
			}
			#endregion
		}else if (CommonVariables.SubPPTStatus == subShowStatus.flowerState){
			#region flower
			float angle = 360f/CommonVariables.wallPlaneNumberNow;
			float calculateAngle = 0f;
			float R = 1.0f;

			for (int i = 1; i <= CommonVariables.wallPlaneNumberNow; i++) {
				delayTime = 0.15f*i;
				mPlane = GameObject.Find ("Plane_Wall_" + i);
				calculateAngle = angle*(i-1) + 10;
				Vector3 target = new Vector3(R*Mathf.Cos (calculateAngle*2*Mathf.PI/360),-0.5f,
				                             R*Mathf.Sin (calculateAngle*2*Mathf.PI/360));
				Vector3 setRotation = new Vector3(0,-calculateAngle,0);

				iTween.MoveTo (mPlane, iTween.Hash 
							   ("position", target,
						"easetype",iTween.EaseType.linear, "islocal",true, "delay", delayTime, "time", 0.2f));
				iTween.RotateTo (mPlane, iTween.Hash 
								 ("rotation", setRotation,"easetype",iTween.EaseType.linear,"islocal",true, "delay", delayTime, "time", 0.2f));
				if (i == CommonVariables.wallPlaneNumberNow) {
					iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "delay",delayTime,"oncomplete","ChangeToWall3_Itween",
					                                     "oncompletetarget",GameObject.Find("Plane_Assy"),"time",0.2f));
				} else {
					iTween.ScaleTo (mPlane, iTween.Hash ("scale", new Vector3 (1, 1, 1), "delay",delayTime,"time",0.2f,"oncomplete","RecoverTransmitTouch"));
				}
			}
			#endregion
		}
	}
	
	void ChangeToWall3_Itween()//切换子状态、关闭相机旋转
	{
		// Stops the steady spin that the paging branch turned on.
		rotateFlag = false;
		
		CommonVariables.PPTStatus = showStatus.combineState;
		// Records the wall as the state to go back to after leaving the view.
		CommonVariables.BeforeJumpOutStatus = showStatus.combineState;
		
		CommonVariables.isChangingShape = false;
		CommonVariables.canTransmitTouch = true;

	}
	
	public void ChangeToCircle()
	{
		CommonVariables.isChangingShape = true;
		CommonVariables.canTransmitTouch = false;
		// Passes type 1 so the next step collapses the wall and rebuilds the ring.
		iTween.RotateTo(Plane_Set_Wall, iTween.Hash("rotation", new Vector3(350.44f, 0, 0), "oncomplete", "ChangeToCircle1_Itween", "oncompletetarget", GameObject.Find("Plane_Assy"),"oncompleteparams",1,"time",0.5f));
	}
	
	public void ChangeToCircle1_Itween(int type)
	{
		// Type 1 leads to the ring. Types 2 and 3 collapse the wall only to spread it out again
		// with another page.
		if(type == 1)
		{
			#region 墙到圆环1
			for (int i = 1; i <= CommonVariables.wallPlaneNumberNow; i++) {
				
				tmpNumber = 0.1f*i;
				delayTime = 0.01f*i;
				mPlane = GameObject.Find ("Plane_Wall_" + i);
				// Planes stack at the same world points used when collapsing the ring.
				iTween.RotateTo (mPlane, iTween.Hash ("rotation", new Vector3 (0,0,0), "easetype",iTween.EaseType.linear,"islocal",true,"delay", delayTime, "time", 0.8f));
				iTween.MoveTo (mPlane, iTween.Hash ("position", new Vector3 (-tmpNumber/10, 0 + tmpNumber/10,5.05f - tmpNumber/10), "easetype",iTween.EaseType.linear,"delay", delayTime, "time", 0.8f));
				if(i == CommonVariables.wallPlaneNumberNow)
				{
					iTween.ScaleTo(mPlane, iTween.Hash("scale", new Vector3(0.4f,0.4f,1f),"delay", delayTime,"oncomplete","ChangeToCircle2_Itween","oncompletetarget", GameObject.Find("Plane_Assy"),"time", 0.8f));
				}else
				{
					iTween.ScaleTo(mPlane, iTween.Hash("scale", new Vector3(0.4f,0.4f,1f),"delay", delayTime,"time", 0.8f,"oncomplete","RecoverTransmitTouch"));
				}
			}
			#endregion
		}else if(type == 2 || type == 3)
		{
			#region 二选三
			// Update spins the wall while the page changes; ChangeToWall3_Itween turns this off
			// again.
			rotateFlag = true;
			int panelCount = 0;
			// Going back from a short last page needs all 12 planes collapsed, including those
			// hidden in the holding set.
			if(type == 3 && CommonVariables.wallPlaneNumberNow < 12)
			{
				panelCount = 12;
			}else
			{
				panelCount = CommonVariables.wallPlaneNumberNow;
			}
			for (int i = 1; i <= panelCount; i++) {
				tmpNumber = 0.1f*i;
				delayTime = 0.05f*i;
				mPlane = GameObject.Find ("Plane_Wall_" + i);
				iTween.RotateTo (mPlane, iTween.Hash ("rotation", new Vector3 (0,0,0), "easetype",iTween.EaseType.linear,"islocal",true,"delay", delayTime, "time", 0.5f));
				iTween.MoveTo (mPlane, iTween.Hash ("position", new Vector3 (-tmpNumber/10, 0 + tmpNumber/10,5.05f - tmpNumber/10),"easetype",iTween.EaseType.linear, "delay", delayTime, "time", 0.5f));
				// The chain continues from plane wallPlaneNumberNow even when more planes are
				// tweened, and it passes the same type on for paging.
				if(i == CommonVariables.wallPlaneNumberNow)
				{
					iTween.ScaleTo(mPlane, iTween.Hash("scale", new Vector3(0.4f,0.4f,1f),"delay", delayTime,"oncomplete","ChangeToWall2_Itween","oncompletetarget", GameObject.Find("Plane_Assy"),"oncompleteparams",type,"time", 0.5f));
				}
				else
				{
					iTween.ScaleTo(mPlane, iTween.Hash("scale", new Vector3(0.4f,0.4f,1f),"delay", delayTime,"time", 0.5f, "oncomplete", "RecoverTransmitTouch"));
				}
			}
			#endregion
		}
	}
	
	void ChangeToCircle2_Itween(){
		// Planes left off the wall are returned to the wall set, placed on the stack point and
		// shown, so every plane takes part in the ring.
		for(int i = CommonVariables.wallPlaneNumberNow+1;i<=CommonVariables.farPlaneNumber+5;i++){
			
			tmpNumber = 0.1f*i;
			mPlane = GameObject.Find ("Plane_Wall_" + i);
			mPlane.transform.parent = Plane_Set_Wall.transform;
			mPlane.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
			mPlane.transform.position = new Vector3(-tmpNumber/10, 0 + tmpNumber/10,5.05f - tmpNumber/10);
			
			PQUtility.ToggleRenderers(GameObject.Find ("Plane_Wall_" + i).gameObject,true);
		}
		// Near planes start at angle 0 and step by -averageAngleNear radians around a circle of
		// radius 5.05. Plane 1, for example, goes to (0, 0.35, 5.05) with yaw 0.
		calculateAngle = 0f;
		for(int i = 1;i<=5;i++){
			tmpNumber = 0.1f*i;
			delayTime = 0.05f*i;
			mPlane = GameObject.Find ("Plane_Wall_" + i);
			
			iTween.MoveTo (mPlane, iTween.Hash 
						   ("position", new Vector3(Mathf.Sin (calculateAngle)*5.05f , 0.35f, Mathf.Cos (calculateAngle)*5.05f), "easetype",iTween.EaseType.linear, "delay", delayTime, "time",0.5f));
			iTween.RotateTo (mPlane, iTween.Hash 
							 ("rotation", new Vector3(0,360*calculateAngle/(2*Mathf.PI),0),"delay", delayTime, "time", 0.5f));
			iTween.ScaleTo (mPlane, iTween.Hash("scale",new Vector3(1,1,1),"delay", delayTime, "time",0.5f));
			
			calculateAngle -= CommonVariables.averageAngleNear;
			
			mPlane.name = "Plane_Near_" + i;
			mPlane.tag = "Plane_Near";
			mPlane.transform.parent = Plane_Set_Near.transform;
			// Near plane i shows texture i.
			mCreateObjects.GetPlaneChild(mPlane).renderer.material.mainTexture = CommonVariables.LoadedTexture[i];
		}
		// Far planes begin at this fixed radian angle and step by -averageAngleFar.
		calculateAngle = -1.553343f;
		for(int i = 1;i<=CommonVariables.farPlaneNumber;i++){
			tmpNumber = 0.1f*i+0.5f;
			delayTime = 0.1f*i+0.25f;
			mPlane = GameObject.Find ("Plane_Wall_" + (i+5));
			
			// ControlPlaneChange may have removed the collider from a plane that was hidden, so it
			// is added back here.
			if(mCreateObjects.GetPlaneChild(mPlane).gameObject.GetComponent("BoxCollider")==null)
			{
				mCreateObjects.GetPlaneChild (mPlane).gameObject.AddComponent("BoxCollider");
			}
			
			iTween.MoveTo (mPlane, iTween.Hash 
						   ("position", new Vector3(Mathf.Sin (calculateAngle)*5.05f , 0.35f, Mathf.Cos (calculateAngle)*5.05f), 
						"easetype",iTween.EaseType.linear, "delay", delayTime, "time", 0.5f));
			iTween.RotateTo (mPlane, iTween.Hash 
							 ("rotation", new Vector3(3.5f,180+360*calculateAngle/(2*Mathf.PI),0), "delay", delayTime, "time", 0.5f));
			// Only the last far plane, which has the longest delay, finishes the chain.
			if(i == CommonVariables.farPlaneNumber){
				iTween.ScaleTo (mPlane, iTween.Hash("scale",new Vector3(1,1,1), "delay",delayTime, 
				                                    "oncomplete","ChangeToCircle3_Itween","oncompletetarget",GameObject.Find("Plane_Assy"),"time", 0.5f));
			}else{
				iTween.ScaleTo (mPlane, iTween.Hash("scale",new Vector3(1,1,1), "delay",delayTime, "time",0.5f,"oncomplete","RecoverTransmitTouch"));
			}
			
			
			calculateAngle -= CommonVariables.averageAngleFar;
			
			mPlane.name = "Plane_Far_" + i;
			mPlane.tag = "Plane_Far";
			mPlane.transform.parent = Plane_Set_Far.transform;
			// Far textures start after the five near pictures and skip unoccupiedNumber more.
			mCreateObjects.GetPlaneChild(mPlane).renderer.material.mainTexture = CommonVariables.LoadedTexture[5+i+CommonVariables.unoccupiedNumber];
		}
	}
	
	void ChangeToCircle3_Itween(){
		
		CommonVariables.PPTStatus = showStatus.rotatingRibbon;
		CommonVariables.BeforeJumpOutStatus = showStatus.rotatingRibbon;
		CommonVariables.isChangingShape = false;
		CommonVariables.canTransmitTouch = true;
		
		// Arrows are allowed again once the ring is back.
		CommonVariables.isAllowArrow = true;
	}

	/// <summary>
	/// Named as the oncomplete of the non-final plane tweens. With no oncompletetarget, iTween
	/// sends it to each tweened plane itself.
	/// </summary>
	void RecoverTransmitTouch(){
		CommonVariables.canTransmitTouch = true;
		CommonVariables.isAllowArrow = true;
	}
}
