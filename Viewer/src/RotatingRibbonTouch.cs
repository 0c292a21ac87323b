/*
 * Turns a ribbon of picture planes about the vertical axis through the origin, but only while the
 * shared show status is, or was just before jumping out, the rotating-ribbon mode. Other code
 * drives it through the public setters. While IsRotating is true the root "Plane_Assy" turns by
 * -MainSpeed each frame; after release, BeginSlowAction lets the speed decay, and the rebound
 * flags slerp the root back toward identity or EndingQuaternion. After any motion, planes that
 * cross set positions are recycled: the five near planes move around as a ring, and far planes are
 * created or destroyed at either end. Planes are looked up by name, so the
 * "Plane_Near_N"/"Plane_Far_N" numbering and the picture-number arrays in CommonVariables must
 * stay in step.
 */
using UnityEngine;

public class RotatingRibbonTouch : MonoBehaviour {

	public GameObject planePrefab;
	private Transform mTransform1;
	private Transform mTransform5;
	private Transform mTransform;
	private int tmpNumber;
	private CreateObjects mCreateObjects;
	private GameObject tmpAddObject;
	private GameObject rotatedObject;

	private Quaternion endingQuaternion;
	private Quaternion startingQuaternion;
	/// <summary>
	/// Root rotation at the end of the last handled frame; when it equals the current rotation, the
	/// code treats rebounds as finished and skips plane recycling.
	/// </summary>
	private Quaternion previousRotation;
	private bool startRebound = false;
	private bool endRebound = false;

	private bool isRotating = false;
	/// <summary>
	/// Degrees per frame handed to RotateAround, applied negated. The slow-down branches only decay
	/// a positive speed when rotateDirection is false and a negative one when it is true.
	/// </summary>
	private float mainSpeed = 0f;
	private bool rotateDirection = false;
	public float multipleSpeed = 1.5f;
	public float Acceleration = 1.0f;
	private bool beginSlowAction = false;

	public bool IsRotating
	{
		get { return isRotating; }
		set { isRotating = value; }
	}

	public float MainSpeed
	{
		get { return mainSpeed; }
		set { mainSpeed = value; }
	}

	public bool RotateDirection
	{
		set { rotateDirection = value; }
	}

	public bool BeginSlowAction
	{
		set { beginSlowAction = value; }
	}

	public bool StartRebound
	{
		set { startRebound = value; }
	}

	public bool EndRebound
	{
		set { endRebound = value; }
	}

	public Quaternion EndingQuaternion
	{
		set { endingQuaternion = value; }
	}

	// Use this for initialization
	void Start () {
		rotatedObject = GameObject.Find("Plane_Assy");
		mCreateObjects = transform.GetComponent<CreateObjects> ();

		startingQuaternion = Quaternion.Euler (new Vector3 (0f, 0f, 0f));
		previousRotation = Quaternion.Euler (new Vector3 (0f, 0f, 0f));
	}
	
	// Update is called once per frame
	void Update () {

		if (CommonVariables.isRotatingRibbonUpdate) {
			if (CommonVariables.PPTStatus == showStatus.rotatingRibbon 
				|| (CommonVariables.PPTStatus == showStatus.playingAnim && CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
				|| (CommonVariables.PPTStatus == showStatus.showingPlane && CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)) {
					
				//图片边缘
				if (GameObject.Find ("Plane_Near_1") != null) {
					mTransform1 = GameObject.Find("Plane_Near_1").transform;
					// The first picture sits on plane 1 and that plane is left of centre: beyond
					// -0.55 the drag speed is zeroed, and once released the ribbon rebounds toward
					// identity.
					if (CommonVariables.picNumOnNearPlane [1] == 1) {
						if (mTransform1.position.x < 0.0f) {
							if (mTransform1.position.x < -0.55f) {
								mainSpeed = 0.0f;
							}
							if (!isRotating) {
								startRebound = true;
							}
						}
					}
				}
				if (GameObject.Find ("Plane_Near_5") != null) {
					mTransform5 = GameObject.Find("Plane_Near_5").transform;
					// Mirror case for the last picture (picNumber) on plane 5 right of centre; the
					// rebound target is EndingQuaternion.
					if (CommonVariables.picNumOnNearPlane [5] == CommonVariables.picNumber) {
						if (mTransform5.position.x > 0.0f) {
							if (mTransform5.position.x > 0.55f) {
								mainSpeed = 0.0f;
							}
							if (!isRotating) {
								endRebound = true;
							}
						}
					}
				}
				// Dragging sets the rotation directly, so rebounds only act after release. If both
				// rebound flags are set, both slerps run in turn.
				if (isRotating) {
					rotatedObject.transform.RotateAround(Vector3.zero, Vector3.up, -mainSpeed);	
				} else {
					if (startRebound) {
						// t = 4·deltaTime covers a fixed share of the remaining angle each frame,
						// about 6.7% at 60 fps. The approach is gradual and ends only when the
						// rotation stops changing.
						rotatedObject.transform.rotation = Quaternion.Slerp(rotatedObject.transform.rotation, 
							startingQuaternion, 4.0f * Time.deltaTime);
					}
					if (endRebound) {
						rotatedObject.transform.rotation = Quaternion.Slerp(rotatedObject.transform.rotation, 
							endingQuaternion, 4.0f * Time.deltaTime);
					}
				}

				//回弹动作结束
				if (previousRotation == rotatedObject.transform.rotation) {
					// Frames in which nothing moved also clear both flags.
					startRebound = false;
					endRebound = false;
				}

				//滑动后速度逐渐变慢
				if (beginSlowAction && !rotateDirection && mainSpeed > 0) {
					// Proportional decay: with the defaults 1.5 and 1.0 the speed loses 1.5% per
					// frame, so 10 becomes 9.85 and then about 9.70.
					mainSpeed -= (Mathf.Abs(mainSpeed) * multipleSpeed * Acceleration) / 100f;
					rotatedObject.transform.RotateAround(Vector3.zero, Vector3.up, -mainSpeed);
				} else if (beginSlowAction && rotateDirection && mainSpeed < 0) {
					mainSpeed += (Mathf.Abs(mainSpeed) * multipleSpeed * Acceleration) / 100f;
					rotatedObject.transform.RotateAround(Vector3.zero, Vector3.up, -mainSpeed);
				} else if (beginSlowAction) {
					beginSlowAction = false;
					mainSpeed = 0;
				}

				// Recycling runs only when the ribbon may have moved: while dragging, while
				// coasting, or when the rotation changed since the last frame.
				if (isRotating || beginSlowAction || previousRotation != rotatedObject.transform.rotation) {
					//模拟触控图片的伸缩变化
					PlaneControlDuringRotate();
				}

				// Saved after recycling, so the next frame compares against this frame's final
				// rotation.
				previousRotation = rotatedObject.transform.rotation;
			}
		}
	}

	//旋转过程中控制平面的伸缩变化
	private void PlaneControlDuringRotate(){
		//图片控制
		if (GameObject.Find ("Plane_Near_1") != null) {
			// Moving forward with plane 5 near the front (z > 4.82) and plane 1 swung back (z <
			// 4.613) right of centre: plane 1 is moved past plane 5. The check reads mTransform5
			// as cached in Update.
			mTransform1 = GameObject.Find("Plane_Near_1").transform;
			if (rotateDirection) {
				if (mTransform5.position.z > 4.82f) {
					if (mTransform1.position.z < 4.613f) {
						if (mTransform1.position.x > 0.0f) {
							NearPlaneForward ();
						}
					}
				}
			}
		}
		if (GameObject.Find ("Plane_Near_5") != null) {
			mTransform5 = GameObject.Find("Plane_Near_5").transform;
			// Mirror case: moving backward, plane 5 swung back left of centre is moved in front of
			// plane 1.
			if (!rotateDirection) {
				if (mTransform1.position.z > 4.82f) {
					if (mTransform5.position.z < 4.613f) {
						if (mTransform5.position.x < 0.0f) {
							NearPlaneBackward ();
						}
					}
				}
			}
		}
		
		//历史图片控制
		if (CommonVariables.farPlaneNumber > 0) {
			// Moving forward, the first far plane is removed once it is in front (z > 0) and right
			// of x = -2.5.
			mTransform1 = GameObject.Find("Plane_Far_1").transform;
			if (rotateDirection) {
				if (mTransform1.position.z > 0.0f) {
					if (mTransform1.position.x > -2.5) {
						FarPlaneForwardDisappear ();
					}
				}
			}
			// Picture number on the last far plane. A zero slot is treated as empty, and no plane
			// is added after the last picture.
			tmpNumber = CommonVariables.picNumOnFarPlane [CommonVariables.farPlaneNumber];
			if (tmpNumber != 0 && tmpNumber < CommonVariables.picNumber) {
				mTransform = GameObject.Find("Plane_Far_" + CommonVariables.farPlaneNumber).transform;
				if (rotateDirection) {
					if (mTransform.position.z < 1.0f) {
						if (mTransform.position.x > 0.0f) {
							FarPlaneForwardAppear ();
						}
					}
				}
			}

			// Moving backward, a far plane is prepended once Far_1 has swung far left, but only
			// while Far_1's picture exceeds 6 + unoccupiedNumber.
			if (CommonVariables.picNumOnFarPlane [1] > 6 + CommonVariables.unoccupiedNumber) {
				mTransform1 = GameObject.Find("Plane_Far_1").transform;
				if (!rotateDirection) {
					if (mTransform1.position.z > 0.0f) {
						if (mTransform1.position.x < -3.5) {
							FarPlaneBackwardAppear ();
						}
					}
				}
			}
			// The last far panel may have gone forward above, leaving none.
			if (CommonVariables.farPlaneNumber > 0) mTransform = GameObject.Find("Plane_Far_" + CommonVariables.farPlaneNumber).transform;
			// Moving backward, the last far plane is removed once it is at z > 2 and x > 2.
			if (!rotateDirection) {
				if (mTransform.position.z > 2.0f) {
					if (mTransform.position.x > 2.0f) {
						FarPlaneBackwardDisappear ();
					}
				}
			}
		}
	}

	//微缩图平面向前旋转 
	private void NearPlaneForward(){
		// Example: pictures 3..7 on planes 1..5. Old plane 1 takes picture 8 and becomes plane 5,
		// leaving pictures 4..8.
		int tmpPosNumber = CommonVariables.picNumOnNearPlane [5];
		if (tmpPosNumber < CommonVariables.picNumber) {
			// Atan(x/z) gives plane 5's angle from the +z axis in radians; z is positive here
			// because of the z > 4.82 test. Stepping one averageAngleNear places the new slot
			// beyond it.
			float tmpAngle = Mathf.Atan(mTransform5.position.x / mTransform5.position.z);
			tmpAngle -= CommonVariables.averageAngleNear;

			mCreateObjects.SetPlaneTransform (tmpAngle, mTransform1, tmpPosNumber + 1, true);
			for (int i = 1; i <= 5; i++) {
				CommonVariables.picNumOnNearPlane [i] += 1;
			}

			// Renaming through the free name Plane_Near_0 keeps Find from meeting two planes with
			// the same name partway through the shift.
			GameObject.Find ("Plane_Near_1").name = "Plane_Near_0";
			for (int i = 2; i <= 5; i++) {
				GameObject.Find ("Plane_Near_" + i).name = "Plane_Near_" + (i - 1);
			}
			GameObject.Find ("Plane_Near_0").name = "Plane_Near_5";
		}
	}
	
	//微缩图平面向后旋转 
	private void NearPlaneBackward(){
		int tmpPosNumber = CommonVariables.picNumOnNearPlane [1];
		// Stops at picture 1, so the ring never shows pictures below the first.
		if (tmpPosNumber > 1) {
			float tmpAngle = Mathf.Atan(mTransform1.position.x / mTransform1.position.z);
			tmpAngle += CommonVariables.averageAngleNear;

			mCreateObjects.SetPlaneTransform (tmpAngle, mTransform5, tmpPosNumber - 1, true);
			for (int i = 1; i <= 5; i++) {
				CommonVariables.picNumOnNearPlane [i] -= 1;
			}

			GameObject.Find ("Plane_Near_5").name = "Plane_Near_0";
			for (int i = 4; i >= 1; i--) {
				GameObject.Find ("Plane_Near_" + i).name = "Plane_Near_" + (i + 1);
			}
			GameObject.Find ("Plane_Near_0").name = "Plane_Near_1";
		}
	}

	//历史图片向前旋转消失
	private void FarPlaneForwardDisappear(){ 
		// Removes Far_1, then shifts both the names and the picture numbers of the remaining far
		// planes down by one.
		Destroy(GameObject.Find("Plane_Far_1"));	
		CommonVariables.farPlaneNumber = CommonVariables.farPlaneNumber - 1;
		if (CommonVariables.farPlaneNumber > 0) {
			for (int i = 2; i < 2 + CommonVariables.farPlaneNumber; i++) {
				GameObject.Find ("Plane_Far_" + i).name = "Plane_Far_" + (i - 1);
			}
		}
		for (int i = 1; i <= CommonVariables.farPlaneNumber; i++) {
			CommonVariables.picNumOnFarPlane [i] = CommonVariables.picNumOnFarPlane [i + 1];
		}
	}
	
	//历史图片向前旋转出现
	private void FarPlaneForwardAppear(){ 
		// Example: if the last far plane holds picture 9, a new Plane_Far_(n+1) is placed one
		// averageAngleFar past it with picture 10.
		float tmpAngle = Mathf.Atan(mTransform.position.x / mTransform.position.z);
		tmpAngle -= CommonVariables.averageAngleFar;
		
		tmpAddObject = (GameObject)Instantiate (planePrefab, Vector3.zero, Quaternion.Euler (Vector3.zero));
		tmpAddObject.transform.parent = GameObject.Find ("Plane_Set_Far").transform;
		CommonVariables.farPlaneNumber = CommonVariables.farPlaneNumber + 1;
		tmpAddObject.name = "Plane_Far_" + CommonVariables.farPlaneNumber;
		tmpAddObject.tag = "Plane_Far";
		mCreateObjects.GetPlaneChild (tmpAddObject).gameObject.AddComponent ("BoxCollider");
		tmpNumber = CommonVariables.farPlaneNumber;

		mCreateObjects.SetPlaneTransform (tmpAngle, tmpAddObject.transform, 
		                                  CommonVariables.picNumOnFarPlane [tmpNumber - 1] + 1, false);		
		CommonVariables.picNumOnFarPlane[tmpNumber] = CommonVariables.picNumOnFarPlane[tmpNumber - 1] + 1;
	}
	
	//历史图片向后旋转出现
	private void FarPlaneBackwardAppear(){ 
		float tmpAngle = Mathf.Atan(mTransform1.position.x / mTransform1.position.z);
		tmpAngle += CommonVariables.averageAngleFar;
		
		tmpAddObject = (GameObject)Instantiate (planePrefab, Vector3.zero, mTransform1.rotation);
		
		// Renames from the highest index down, so each target name is already free when it is
		// assigned; picture numbers shift up in step.
		for (int i = CommonVariables.farPlaneNumber; i >= 1; i--) {
			GameObject.Find ("Plane_Far_" + i).name = "Plane_Far_" + (i + 1);
			CommonVariables.picNumOnFarPlane[i + 1] = CommonVariables.picNumOnFarPlane[i];
		}
		CommonVariables.farPlaneNumber = CommonVariables.farPlaneNumber + 1;
		tmpAddObject.name = "Plane_Far_1";
		tmpAddObject.tag = "Plane_Far";
		mCreateObjects.GetPlaneChild (tmpAddObject).gameObject.AddComponent ("BoxCollider");
		
		// The new first plane shows one picture below the old first: if that was 12, the new
		// Plane_Far_1 holds 11.
		mCreateObjects.SetPlaneTransform (tmpAngle, tmpAddObject.transform, 
		                                  CommonVariables.picNumOnFarPlane [1] - 1, false);
		tmpAddObject.transform.parent = GameObject.Find ("Plane_Set_Far").transform;		
		CommonVariables.picNumOnFarPlane[1] = CommonVariables.picNumOnFarPlane[1] - 1;
	}
	
	//历史图片向后旋转消失
	private void FarPlaneBackwardDisappear(){ 
		// The freed slot is set to 0, which the tmpNumber != 0 test reads as empty.
		Destroy(GameObject.Find("Plane_Far_" + CommonVariables.farPlaneNumber));	
		CommonVariables.picNumOnFarPlane [CommonVariables.farPlaneNumber] = 0;
		CommonVariables.farPlaneNumber = CommonVariables.farPlaneNumber - 1;
	}
}
