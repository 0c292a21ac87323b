/*
 * Runs the circular "smart crystal" menu and the moves between the empty, slide-plane (PPT) and
 * model display states. A tap on a circle button goes to CheckShapeChanging, which either changes
 * the plane layout through ChangeShape or swaps the loaded model through ChangeModel. A tap
 * elsewhere goes to CheckWipeOffCircle, which closes a menu opened by long press. Each transition
 * is a chain: a public entry method blocks touch, starts animations or camera fades, and uses a
 * zero-distance iTween MoveAdd as a timer whose oncomplete message calls the next step by name.
 * Most shared state lives in static CommonVariables fields such as PPTStatus, modelNumber and
 * pptPutNumber.
 */
using UnityEngine;
using System;

public class SmartCrystalControl : MonoBehaviour {
	/// <summary>
	/// Fetched in CheckShapeChanging only in the rotatingRibbon and combineState states, which are
	/// the only states whose branches call it.
	/// </summary>
	private ChangeShape mChangeShape;
	private GameObject mSmartCrystalGlow;
	private ChangeModel mChangeModel;
	private DealWithBigPoint mBigPoint;
	private ParticleSystem mParticleSystem;
	private InitialScene mInitialScene;
	private CreateObjects mCreateObjects;
	private PQCameraSwitch cameraSwitch;
	/// <summary>
	/// Index into mColorArray; Random.Range with int bounds excludes the upper bound, so it is 0 to
	/// 5, one per colour.
	/// </summary>
	private int randomColor;
	private Color[] mColorArray;
	/// <summary>
	/// Frame counter for the glow colour cycle. It starts at 30 so the first active frame picks a
	/// colour at once.
	/// </summary>
	private int counter = 30;
	/// <summary>
	/// Stays true until the screen-width-based menu scale has been applied once in Update.
	/// </summary>
	private bool isScaleFromScreenPending = true;
	private bool isLongPressCrystal;
	/// <summary>
	/// Number (1 to 4) of the highlighted circle button, or 0 when none is highlighted yet.
	/// </summary>
	private int SelectedButton;
	
	/// <summary>
	/// While true, Update cycles the glow colour, and a tap outside the buttons or a move to the
	/// empty state closes the menu and clears the flag.
	/// </summary>
	public bool IsLongPressCrystal {
		get {
			return this.isLongPressCrystal;
		}
		set {
			this.isLongPressCrystal = value;
		}
	}

	/// <summary>
	/// Caches sibling components and the glow particle system, then applies a default menu scale of
	/// 2.0. The particle size is 3*2/5 = 1.2 until Update rescales from the physical screen width.
	/// </summary>
	void Start () {
		isLongPressCrystal = false;
		mBigPoint = transform.GetComponent<DealWithBigPoint>();
		mInitialScene = transform.GetComponent<InitialScene>();
		mSmartCrystalGlow = GameObject.Find("Glow");
		mParticleSystem = mSmartCrystalGlow.GetComponent<ParticleSystem>();
		mChangeModel = transform.GetComponent<ChangeModel>();
		// Six colours, matching the 0 to 5 range drawn in Update.
		mColorArray = new Color[6];
		mColorArray[0] = Color.blue;
		mColorArray[1] = Color.green;
		mColorArray[2] = Color.red;
		mColorArray[3] = Color.yellow;
		mColorArray[4] = Color.gray;
		mColorArray[5] = Color.cyan;
		float tmpScale = 2.0f;
		GameObject.Find("GUI_Circle_Menu").transform.localScale = new Vector3(tmpScale, tmpScale, 1);
		mParticleSystem.startSize = 3*tmpScale/5;
	}

	/// <summary>
	/// Does nothing unless CommonVariables.isSmartCrystalUpdate is set. The colour cycle and the
	/// one-time rescale both run only under that flag.
	/// </summary>
	void Update () {
		if(CommonVariables.isSmartCrystalUpdate) {
			if(isLongPressCrystal || CommonVariables.isSmartCrystalOn) {
				// Trace: on the first active frame counter is 30, so a colour is picked and
				// counter is reset to 0, then incremented to 1. It reaches 30 again after 30 more
				// frames, so the colour changes every 30 frames while the menu is active.
				if(counter >= 30) {
					counter = 0;
					randomColor = UnityEngine.Random.Range(0, 6);
					mParticleSystem.startColor = mColorArray[randomColor];
				}
			}
			if(isLongPressCrystal || CommonVariables.isSmartCrystalOn) {
				counter++;
			}
			// Waits until DealWithBigPoint reports a nonzero width, which also keeps the square
			// root from dividing by zero, and then applies the scale only once.
			if(mBigPoint.PhysicalScreenWidth != 0 && isScaleFromScreenPending) {
				isScaleFromScreenPending = false;
				// Scale shrinks with the square root of the width. For example, a width of 1089
				// gives 66/33 = 2.0, the same as the default from Start, with a particle size of
				// 1.2.
				float tmpScale = 66/(float)Math.Sqrt(mBigPoint.PhysicalScreenWidth);
				GameObject.Find("GUI_Circle_Menu").transform.localScale = new Vector3(tmpScale, tmpScale, 1);
				mParticleSystem.startSize = 3*tmpScale/5;
			}
		}
	}

	//change model or shape
	public void CheckShapeChanging(Vector2 fingerPos) {
		// Name of the hit object, or null if the tap hit nothing.
		string hitedGameObjName = PQUtility.FindHitedGameObject(fingerPos, "Smart_Crystal", "SmartCrystal");
		Debug.Log(hitedGameObjName);
		if(CommonVariables.PPTStatus == showStatus.rotatingRibbon || CommonVariables.PPTStatus == showStatus.combineState) {
			mChangeShape = GameObject.Find("Plane_Assy").GetComponent<ChangeShape>();
		}
		
		// Acts only on circle buttons while taps are allowed and no shape change is running. It
		// also skips the showingPlane and playingAnim states.
		if(hitedGameObjName != null && hitedGameObjName.StartsWith("Circle_Button")
			&& CommonVariables.canContinueTap && !CommonVariables.isChangingShape
			&& CommonVariables.PPTStatus != showStatus.showingPlane && CommonVariables.PPTStatus != showStatus.playingAnim) {
			// Highlights the tapped button in grey. The previously selected button is reset to
			// black just below.
			GameObject.Find(hitedGameObjName).renderer.material.SetColor("_Color", new Color(0.635f, 0.635f, 0.635f, 0.494f));
			// "Circle_Button_" is 14 characters long, so index 14 is the button digit. For
			// example, "Circle_Button_3_mesh" gives 3. Only single-digit buttons parse this way.
			int selectedInt = Convert.ToInt32(hitedGameObjName.Substring(14,1));
			if(selectedInt != SelectedButton && SelectedButton != 0) {
				GameObject.Find("Circle_Button_" + SelectedButton + "_mesh").renderer.material.SetColor("_Color", new Color(0, 0, 0, 0.494f));
			}
			SelectedButton = selectedInt;
			// Button 1 returns the combined layout to a circle, or loads model 1 in the model
			// state. In rotatingRibbon, or when model 1 is already shown, it only re-allows taps.
			if(hitedGameObjName == "Circle_Button_1_mesh") {
				if(CommonVariables.PPTStatus == showStatus.combineState) {
					mChangeShape.ChangeToCircle();
					CommonVariables.pptPutNumber = 1;
				}else if(CommonVariables.PPTStatus == showStatus.modelState && CommonVariables.modelNumber != 1) {
				 	// Taps are blocked before the old model is destroyed and the new one starts
				 	// loading. This stops a second tap from starting a second load.
				 	CommonVariables.canContinueTap = false;
					// The old model is destroyed and unused assets are freed before the next asset
					// bundle is loaded, so two models are not held at once.
					DestroyImmediate(GameObject.Find("Showed_Model"));
		   		   	Resources.UnloadUnusedAssets();
		   		   	GC.Collect();
					StartCoroutine(mChangeModel.LoadMainGameObject("Model_1.assetbundle"));
					CommonVariables.modelNumber = 1;
				}
				else {
					CommonVariables.canContinueTap = true;
				}
			}
			if(hitedGameObjName == "Circle_Button_2_mesh") {
				// In rotatingRibbon, buttons 2 to 4 all call CircleChangeToWall. Only the
				// SubPPTStatus written first tells the layout apart (2 wall, 3 random, 4 flower),
				// so it must be set before the call.
				if(CommonVariables.PPTStatus == showStatus.rotatingRibbon) {
					CommonVariables.SubPPTStatus = subShowStatus.wallState;
					CommonVariables.pptPutNumber = 2;
					mChangeShape.CircleChangeToWall();
				}else if(CommonVariables.PPTStatus == showStatus.combineState) {
					// In combineState the change runs only when the current sub-state differs from
					// the target, with the target passed through ToSubPPTStatus. Tapping the
					// layout already shown does nothing and leaves canContinueTap as it was.
					if(CommonVariables.SubPPTStatus == subShowStatus.randomState ||
						CommonVariables.SubPPTStatus == subShowStatus.flowerState) {
						CommonVariables.ToSubPPTStatus = subShowStatus.wallState;
						mChangeShape.CombineStateChanges();
						CommonVariables.pptPutNumber = 2;
					}
				}else if(CommonVariables.PPTStatus == showStatus.modelState && CommonVariables.modelNumber != 2) {
					CommonVariables.canContinueTap = false;
					if(GameObject.Find("Showed_Model") != null) {
						Debug.Log("remove old model");
					}
					DestroyImmediate(GameObject.Find("Showed_Model"));
		   		   	Resources.UnloadUnusedAssets();
		   		   	GC.Collect();
					StartCoroutine(mChangeModel.LoadMainGameObject("Model_2.assetbundle"));
					CommonVariables.modelNumber = 2;
				}else {
					CommonVariables.canContinueTap = true;
				}
			}
			if(hitedGameObjName == "Circle_Button_3_mesh") {
				// Button 3 targets the random layout. Its branches mirror button 2.
				if(CommonVariables.PPTStatus == showStatus.rotatingRibbon) {
					CommonVariables.SubPPTStatus = subShowStatus.randomState;
					mChangeShape.CircleChangeToWall();
					CommonVariables.pptPutNumber = 3;
				}else if(CommonVariables.PPTStatus == showStatus.combineState) {
					if(CommonVariables.SubPPTStatus == subShowStatus.wallState ||
						CommonVariables.SubPPTStatus == subShowStatus.flowerState) {
						CommonVariables.ToSubPPTStatus = subShowStatus.randomState;
						mChangeShape.CombineStateChanges();
						CommonVariables.pptPutNumber = 3;
					}
				}else if(CommonVariables.PPTStatus == showStatus.modelState && CommonVariables.modelNumber != 3) {
					CommonVariables.canContinueTap = false;
					if(GameObject.Find("Showed_Model") != null) {
						Debug.Log("remove old model");
					}
					DestroyImmediate(GameObject.Find("Showed_Model"));
		   		   	Resources.UnloadUnusedAssets();
		   		   	GC.Collect();
					StartCoroutine(mChangeModel.LoadMainGameObject("Model_3.assetbundle"));
					CommonVariables.modelNumber = 3;
				}else {
					CommonVariables.canContinueTap = true;
				}
			}
			if(hitedGameObjName == "Circle_Button_4_mesh") {
				// Button 4 targets the flower layout. Its branches mirror button 2.
				if(CommonVariables.PPTStatus == showStatus.rotatingRibbon) {
					CommonVariables.SubPPTStatus = subShowStatus.flowerState;
					mChangeShape.CircleChangeToWall();
					CommonVariables.pptPutNumber = 4;
				}else if(CommonVariables.PPTStatus == showStatus.combineState) {
					if(CommonVariables.SubPPTStatus == subShowStatus.randomState ||
						CommonVariables.SubPPTStatus == subShowStatus.wallState) {
						CommonVariables.ToSubPPTStatus = subShowStatus.flowerState;
						mChangeShape.CombineStateChanges();
						CommonVariables.pptPutNumber = 4;
					}
				}else if(CommonVariables.PPTStatus == showStatus.modelState && CommonVariables.modelNumber != 4) {
					CommonVariables.canContinueTap = false;
					DestroyImmediate(GameObject.Find("Showed_Model"));
		   		   	Resources.UnloadUnusedAssets();
		   		   	GC.Collect();
					StartCoroutine(mChangeModel.LoadMainGameObject("Model_4.assetbundle"));
					CommonVariables.modelNumber = 4;
				}else {
					CommonVariables.canContinueTap = true;
				}
			}
		}
	}

	/// <summary>
	/// Closes the menu when a tap misses every circle button. This happens only if the menu was
	/// opened by long press and not switched on through isSmartCrystalOn.
	/// </summary>
	public void CheckWipeOffCircle(Vector2 fingerPos) {
		string hitedGameObjName = PQUtility.FindHitedGameObject(fingerPos, "Smart_Crystal", "SmartCrystal");
		
		if(hitedGameObjName == null || (hitedGameObjName != null && !hitedGameObjName.StartsWith("Circle_Button"))) {
			if(!CommonVariables.isSmartCrystalOn && isLongPressCrystal) {
				isLongPressCrystal = false;
				// Plays the opening animation backwards from its end (time = length, speed = -1),
				// which folds the menu closed.
				GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].time = GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].length;
				GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].speed = -1;
				GameObject.Find("Circle_Mesh").animation.Play("Circle_Menu_Start");
			}
		}
	}

	/// <summary>
	/// Empty to PPT, step 1. It blocks touch, shows the main camera, sets rotatingRibbon and plays
	/// the light at double speed.
	/// </summary>
	public void EmptyToPPTState(int type) {
		CommonVariables.canTransmitTouch = false;
		mInitialScene.Main_Camera.SetActive(true);
		CommonVariables.PPTStatus = showStatus.rotatingRibbon;
		GameObject.Find("PPT_light").animation["Opening_Light"].speed = 2f;
		GameObject.Find("PPT_light").animation.Play("Opening_Light");
		// Zero-distance MoveAdd used only as a timer. At speed 2 the light clip plays in half its
		// length, so EmptyToPPTState1_1 is sent to Initial_All with the same type when the light
		// finishes.
		iTween.MoveAdd(GameObject.Find("Initial_All"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncomplete", "EmptyToPPTState1_1", "oncompletetarget", GameObject.Find("Initial_All"), "oncompleteparams", type, "time", GameObject.Find("PPT_light").animation["Opening_Light"].length/2));
	}

	/// <summary>
	/// Shared second step of EmptyToPPTState and ModelToPPTState_1. It restores the clear button
	/// and touch, and the drawing tools and arrows for the current status. Then it branches on
	/// type.
	/// </summary>
	void EmptyToPPTState1_1(int type) {
		mInitialScene.Button_Clear.SetActive(true);
		CommonVariables.canTransmitTouch = true;
		if(CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.zoomingState) {
			mInitialScene.Draw_Line_Set.SetActive(true);
			mInitialScene.Paint_Menu.SetActive(true);
		}
		if(CommonVariables.PPTStatus == showStatus.showingPlane) {
			// Arrow_2 shows unless the first plane is shown, and Arrow_1 unless the last
			// (picNumber) is. Both need windowed mode or full screen with showRatio below 1; any
			// isFullScreen value other than "No" or "Yes" keeps them hidden.
			if(CommonVariables.showingPlaneNum != 1) {
				if(CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1)) {
					PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), true);
					CommonVariables.isAllowArrow = true;
				}
			}
			if(CommonVariables.showingPlaneNum != CommonVariables.picNumber) {
				if(CommonVariables.isFullScreen == "No" || (CommonVariables.isFullScreen == "Yes" && CommonVariables.showRatio < 1)) {
					PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), true);
					CommonVariables.isAllowArrow = true;
				}
			}
		}
		// Types 2 and 5 fade the planes back in over 5 seconds (see changePPTAlpha) and end here.
		// Other types wait 0.8 s and reload through EmptyToPPTState1_2.
		if(type == 2 || type == 5) {
			changePPTAlpha(1.0f);
		}
		// Type 1 only flags the crystal menu for loading, while type 5 opens it directly. Both
		// need DealWithBigPoint.isSmartDelayOut to be true.
		if(type == 1 && mBigPoint.isSmartDelayOut()) {
			CommonVariables.isLoadCrystalMenu = true;
		}
		if(type == 5 && mBigPoint.isSmartDelayOut()) {
			CrystalMenuOut(1);
		}
		if(type != 2 && type != 5) {
			iTween.MoveAdd(GameObject.Find("Initial_All"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncomplete", "EmptyToPPTState1_2", "oncompletetarget", GameObject.Find("Initial_All"), "oncompleteparams", type, "time", .8f));
		}else {
			CommonVariables.canTransmitTouch = true;
		}
		CommonVariables.isChangingFileUSB = false;
	}

	/// <summary>
	/// Last step for types other than 2 and 5. GUITouch on Plane_Assy reloads the planes for the
	/// given type, then touch is allowed again.
	/// </summary>
	void EmptyToPPTState1_2(int type) {
		GUITouch mGUITouch = GameObject.Find("Plane_Assy").GetComponent<GUITouch>();
		mGUITouch.OnlyReload(type);
		CommonVariables.canTransmitTouch = true;
	}
	
	/// <summary>
	/// The PPT state stays as it is. Only the USB-change flag is cleared and the crystal menu is
	/// reopened with isSmartCrystalOn set.
	/// </summary>
	public void PPTToPPTState() {
		CommonVariables.isChangingFileUSB = false;
		CrystalMenuOut(1);
	}
	
	/// <summary>
	/// Model to PPT. It fades the model camera from alpha 0 and restores the PPT status saved by
	/// PPTToModelState. After 0.8 s it continues in ModelToPPTState_1.
	/// </summary>
	public void ModelToPPTState(int type) {
		CommonVariables.canTransmitTouch = false;
		CameraFadeOut mCameraFadeOut = GameObject.Find("Model_Display_Camera").GetComponent<CameraFadeOut>();
		mCameraFadeOut.Alpha = 0.0f;
		mCameraFadeOut.IsFade = true;
		mCameraFadeOut.Type = false;
		CommonVariables.PPTStatus = CommonVariables.SavePPTStatus;
		iTween.MoveAdd(GameObject.Find("Initial_All"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncomplete", "ModelToPPTState_1", "oncompletetarget", GameObject.Find("Initial_All"), "oncompleteparams", type, "time", .8f));
	}
	
	/// <summary>
	/// Hides the model group and brings back the main camera and light. It then rejoins the
	/// empty-to-PPT chain at EmptyToPPTState1_1 with the same type once the light has played.
	/// </summary>
	void ModelToPPTState_1(int type) {
		mInitialScene.Model_Group.SetActive(false);
		mInitialScene.Main_Camera.SetActive(true);
		GameObject.Find("PPT_light").animation["Opening_Light"].speed = 2f;
		GameObject.Find("PPT_light").animation.Play("Opening_Light");
		iTween.MoveAdd(GameObject.Find("Initial_All"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncomplete", "EmptyToPPTState1_1", "oncompletetarget", GameObject.Find("Initial_All"), "oncompleteparams", type, "time", GameObject.Find("PPT_light").animation["Opening_Light"].length/2));
	}
	
	/// <summary>
	/// Empty to model. It sets modelState, shows the model group, and destroys and frees any model
	/// still in the scene. It then fades the model camera in from alpha 1 and loads after 0.8 s.
	/// </summary>
	public void EmptyToModelState(int type) {
		CommonVariables.canTransmitTouch = false;
		CommonVariables.isControlCameraUpdate = true;
		CommonVariables.PPTStatus = showStatus.modelState;
		mInitialScene.Model_Group.SetActive(true);
		GameObject mOldModel = GameObject.Find("Showed_Model");
		if(mOldModel != null) {
			Debug.Log("remove old model");
			DestroyImmediate(mOldModel);
			Resources.UnloadUnusedAssets();
		   	GC.Collect();
		}else {
			Debug.Log("model is empty");
		}
		CameraFadeOut mCameraFadeOut = GameObject.Find("Model_Display_Camera").GetComponent<CameraFadeOut>();
		mCameraFadeOut.Alpha = 1.0f;
		mCameraFadeOut.IsFade = true;
		mCameraFadeOut.Type = true;
		
		iTween.MoveAdd(GameObject.Find("Initial_All"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncomplete", "EmptyToModelState_1", "oncompletetarget", GameObject.Find("Initial_All"), "oncompleteparams", type, "time", .8f));
	}
	
	/// <summary>
	/// A pending USB file wins over the built-in Model_1. modelNumber 0 marks the USB model, and
	/// both USB flags are cleared so the file is not loaded again.
	/// </summary>
	void EmptyToModelState_1(int type) {
		if(CommonVariables.isUSBModelFile) {
			StartCoroutine(mChangeModel.LoadMainGameObject("USBModelFile"));
			CommonVariables.modelNumber = 0;
			CommonVariables.isUSBModelFile = false;
			CommonVariables.isChangingFileUSB = false;
		}else {
			StartCoroutine(mChangeModel.LoadMainGameObject("Model_1.assetbundle"));
			CommonVariables.modelNumber = 1;
			// The crystal menu reopens only for type 1 with a built-in model.
			if(type == 1 && mBigPoint.isSmartDelayOut()) {
				CrystalMenuOut(1);
			}
		}
		CommonVariables.canTransmitTouch = true;
	}
	
	/// <summary>
	/// While already in the model state, either swaps in a pending USB model or, with no USB file,
	/// reopens the crystal menu.
	/// </summary>
	public void ModelToModelState() {
		if(GameObject.Find("Showed_Model") != null) {
			Debug.Log("modeltomodel, find");
		}
		if(CommonVariables.isUSBModelFile) {
			Debug.Log("usbmodelfile");
			mInitialScene.Button_Clear.SetActive(true);
			DestroyImmediate(GameObject.Find("Showed_Model"));
		    Resources.UnloadUnusedAssets();
		    GC.Collect();
		    StartCoroutine(mChangeModel.LoadMainGameObject("USBModelFile"));
			CommonVariables.modelNumber = 0;
			CommonVariables.isUSBModelFile = false;
			CommonVariables.isChangingFileUSB = false;
		}else {
			CrystalMenuOut(1);
		}
	}
	
	/// <summary>
	/// PPT to model. It frees any old model and saves PPTStatus so ModelToPPTState can return to
	/// it. It also hides the arrows and drawing tools of the plane view.
	/// </summary>
	public void PPTToModelState(int type) {
		CommonVariables.canTransmitTouch = false;
		Debug.Log("tranmittouch false");
		if(GameObject.Find("Showed_Model") != null) {
			Debug.Log("remove old model");
			DestroyImmediate(GameObject.Find("Showed_Model"));
			Resources.UnloadUnusedAssets();
		   	GC.Collect();
		}
		CommonVariables.SavePPTStatus = CommonVariables.PPTStatus;
		if(CommonVariables.PPTStatus == showStatus.showingPlane) {
			PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"), false);
			PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"), false);
		}
		if(CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.zoomingState) {
			mInitialScene.Draw_Line_Set.SetActive(false);
			mInitialScene.Paint_Menu.SetActive(false);
		}
		// Plays the light backwards from its end at double speed, and fades the planes out over
		// 0.5 s.
		GameObject.Find("PPT_light").animation["Opening_Light"].speed = -2f;
		GameObject.Find("PPT_light").animation["Opening_Light"].time = GameObject.Find("PPT_light").animation["Opening_Light"].length;
		GameObject.Find("PPT_light").animation.Play("Opening_Light");
		changePPTAlpha(0.0f);
		// Waits half the light clip, the time the reversed double-speed light takes, then
		// continues in PPTToModelState_1.
		iTween.MoveAdd(GameObject.Find("Initial_All"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncomplete", "PPTToModelState_1", "oncompletetarget", GameObject.Find("Initial_All"), "oncompleteparams", type, "time", GameObject.Find("PPT_light").animation["Opening_Light"].length/2));
	}
	
	/// <summary>
	/// Switches to modelState and fades in the model camera. After 0.8 s it loads the model in
	/// PPTToModelState_2.
	/// </summary>
	void PPTToModelState_1(int type) {
		CommonVariables.PPTStatus = showStatus.modelState;
		mInitialScene.Model_Group.SetActive(true);
		CameraFadeOut mCameraFadeOut = GameObject.Find("Model_Display_Camera").GetComponent<CameraFadeOut>();
		mCameraFadeOut.Alpha = 1.0f;
		mCameraFadeOut.IsFade = true;
		mCameraFadeOut.Type = true;
		
		iTween.MoveAdd(GameObject.Find("Initial_All"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncomplete", "PPTToModelState_2", "oncompletetarget", GameObject.Find("Initial_All"), "oncompleteparams", type, "time", .8f));
	}
	void PPTToModelState_2(int type) {
		
		if(CommonVariables.isUSBModelFile) {
			mInitialScene.Button_Clear.SetActive(true);
			if(GameObject.Find("Showed_Model") != null) {
				DestroyImmediate(GameObject.Find("Showed_Model"));
				Resources.UnloadUnusedAssets();
		   	 	GC.Collect();
			}
			StartCoroutine(mChangeModel.LoadMainGameObject("USBModelFile"));
			CommonVariables.modelNumber = 0;
			CommonVariables.isUSBModelFile = false;
			CommonVariables.isChangingFileUSB = false;
		}else {
			// With no model number yet, it falls back to Model_1 and records 1 so the circle menu
			// highlights button 1.
			if(CommonVariables.modelNumber == 0) {
				if(GameObject.Find("Showed_Model") != null) {
					DestroyImmediate(GameObject.Find("Showed_Model"));
					Resources.UnloadUnusedAssets();
		   		   	GC.Collect();
				}
				StartCoroutine(mChangeModel.LoadMainGameObject("Model_1.assetbundle"));
				CommonVariables.modelNumber = 1;
			}
			if(type == 1 && mBigPoint.isSmartDelayOut()) {
				CrystalMenuOut(1);
			}
		}
		CommonVariables.canTransmitTouch = true;
	}

	/// <summary>
	/// Model to empty. It blocks touch, marks clearing, and starts dimming through a new
	/// PQCameraSwitch, whose dim event leads to OnModelCameraDim.
	/// </summary>
	public void ModelToEmptyState() {
		CommonVariables.canTransmitTouch = false;
		CommonVariables.isClearing = true;
		cameraSwitch = new PQCameraSwitch();
		cameraSwitch.SwitchToDim();
		cameraSwitch.DimCompleteEvent += new PQCameraSwitch.DimCompleteEventHandler(OnModelCameraDim);
	}

	/// <summary>
	/// Runs while the screen is dim. It frees the model, closes a long-pressed menu and hides the
	/// model group, then brightens again.
	/// </summary>
	public void OnModelCameraDim() {
		DestroyImmediate(GameObject.Find("Showed_Model"));
    	Resources.UnloadUnusedAssets();
    	GC.Collect();
		if(isLongPressCrystal) {
			isLongPressCrystal = false;
			GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].time = GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].length;
			GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].speed = -1;
			GameObject.Find("Circle_Mesh").animation.Play("Circle_Menu_Start");
		}
		cameraSwitch.SwitchToBright();
		mInitialScene.Model_Group.SetActive(false);
		cameraSwitch.BrightCompleteEvent += new PQCameraSwitch.BrightCompleteEventHandler(OnModelCameraBright);
		// Each handler removes itself with a new delegate instance. C# delegate removal matches on
		// target and method, so this detaches the handler added earlier.
		cameraSwitch.DimCompleteEvent -= new PQCameraSwitch.DimCompleteEventHandler(OnModelCameraDim);
	}

	/// <summary>
	/// Final step of model to empty. It sets emptyState, releases the camera switch and re-allows
	/// touch.
	/// </summary>
	public void OnModelCameraBright() {
		CommonVariables.isClearing = false;
		CommonVariables.PPTStatus = showStatus.emptyState;
		cameraSwitch.BrightCompleteEvent -= new PQCameraSwitch.BrightCompleteEventHandler(OnModelCameraBright);
		cameraSwitch.Finish();
		CommonVariables.canTransmitTouch = true;
	}

	/// <summary>
	/// PPT to empty. It follows the same dim-and-brighten pattern as ModelToEmptyState, with the
	/// main-camera handlers.
	/// </summary>
	public void PPTToEmptyState() {
		CommonVariables.canTransmitTouch = false;
		CommonVariables.isClearing = true;
		cameraSwitch = new PQCameraSwitch();
		cameraSwitch.SwitchToDim();
		cameraSwitch.DimCompleteEvent += new PQCameraSwitch.DimCompleteEventHandler(OnMainCameraDim);
	}

	public void OnMainCameraDim() {
		// Turns off every update flag, then turns back on only the big-point, GUI-touch and
		// menu-touch updates. The order matters, because the blanket call would clear those three.
		CommonVariables.isEnableAllUpdate(false);
		CommonVariables.isDealWithBigPointUpdate = true;
		CommonVariables.isGUITouchUpdate = true;
		CommonVariables.isMenuTouchUpdate = true;
		// Tears down the plane content through GUITouch while the screen is dim.
		GameObject.Find("Plane_Assy").GetComponent<GUITouch>().DestoryDuringReloading();
		if(isLongPressCrystal) {
			isLongPressCrystal = false;
			GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].time = GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].length;
			GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].speed = -1;
			GameObject.Find("Circle_Mesh").animation.Play("Circle_Menu_Start");
		}
		cameraSwitch.SwitchToBright();
		cameraSwitch.BrightCompleteEvent += new PQCameraSwitch.BrightCompleteEventHandler(OnMainCameraBright);
		cameraSwitch.DimCompleteEvent -= new PQCameraSwitch.DimCompleteEventHandler(OnMainCameraDim);
	}

	public void OnMainCameraBright() {
		GameObject plane_light = GameObject.Find("PPT_light");
		plane_light.animation["Opening_Light"].speed = -2f;
		plane_light.animation["Opening_Light"].time = plane_light.animation["Opening_Light"].length;
		plane_light.animation.Play("Opening_Light");
		// After brightening, plays the light backwards and waits half its clip, then finishes in
		// PPTToEmptyState_1. No oncompleteparams is passed, matching that method's empty
		// signature.
		iTween.MoveAdd(GameObject.Find("Initial_All"), iTween.Hash("amount", new Vector3(0, 0, 0), "oncomplete", "PPTToEmptyState_1", "oncompletetarget", GameObject.Find("Initial_All"), "time", plane_light.animation["Opening_Light"].length/2));
		cameraSwitch.BrightCompleteEvent -= new PQCameraSwitch.BrightCompleteEventHandler(OnMainCameraBright);
		cameraSwitch.Finish();
	}
	
	/// <summary>
	/// Clears the clearing flag, hides the main camera, sets emptyState and re-allows touch.
	/// </summary>
	void PPTToEmptyState_1() {
		CommonVariables.isClearing = false;
		mInitialScene.Main_Camera.SetActive(false);
		CommonVariables.PPTStatus = showStatus.emptyState;
		CommonVariables.canTransmitTouch = true;
	}
	
	/// <summary>
	/// Fades every visible plane's _Color alpha to the given value. Alpha 0 fades over 0.5 s and
	/// any other value over 5 s.
	/// </summary>
	void changePPTAlpha(float alpha) {
		mCreateObjects = GameObject.Find("Plane_Assy").GetComponent<CreateObjects>();
		GameObject mPlaneTarget;
		float tmpAnimTime = 0f;
		// The ribbon layout, current or saved in BeforeJumpOutStatus, has five near planes plus
		// farPlaneNumber far planes. Any other layout has wallPlaneNumberNow wall planes.
		if(CommonVariables.PPTStatus == showStatus.rotatingRibbon || 
			CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon) {
			for(int i=1; i<=5; i++) {
				mPlaneTarget = GameObject.Find("Plane_Near_" + i);
				if(alpha == 0.0f) {
					tmpAnimTime = .5f;
				}else {
					tmpAnimTime = 5.0f;	
				}
				iTween.FadeTo(mCreateObjects.GetPlaneChild(mPlaneTarget).gameObject, iTween.Hash("alpha", alpha, "namedcolorvalue", "_Color","time", tmpAnimTime));
			}
			for(int i=1; i<=CommonVariables.farPlaneNumber; i++) {
				mPlaneTarget = GameObject.Find("Plane_Far_" + i);
				if(alpha == 0.0f) {
					tmpAnimTime = .5f;
				}else {
					tmpAnimTime = 5.0f;	
				}
				iTween.FadeTo(mCreateObjects.GetPlaneChild(mPlaneTarget).gameObject, iTween.Hash("alpha", alpha, "namedcolorvalue", "_Color","time", tmpAnimTime));
			}
		}else {
			for(int i=1; i<=CommonVariables.wallPlaneNumberNow; i++) {
				mPlaneTarget = GameObject.Find("Plane_Wall_" + i);
				if(alpha == 0.0f) {
					tmpAnimTime = .5f;
				}else {
					tmpAnimTime = 5.0f;	
				}
				iTween.FadeTo(mCreateObjects.GetPlaneChild(mPlaneTarget).gameObject, iTween.Hash("alpha", alpha, "namedcolorvalue", "_Color","time", tmpAnimTime));
			}
		}
		// The enlarged plane reuses tmpAnimTime from the loops. If no wall planes exist it is
		// still 0.
		if(CommonVariables.PPTStatus == showStatus.showingPlane || CommonVariables.PPTStatus == showStatus.zoomingState) {
			mPlaneTarget = GameObject.Find("Plane_Near_Anim");
			iTween.FadeTo(mCreateObjects.GetPlaneChild(mPlaneTarget).gameObject, iTween.Hash("alpha", alpha, "namedcolorvalue", "_Color","time", tmpAnimTime));
		}
	}
	
	/// <summary>
	/// Opens the circle menu. It puts model or PPT labels on the four text planes and highlights
	/// the current model or layout number. It then plays the opening animation forward from time 0.
	/// </summary>
	public void CrystalMenuOut(int type) {
		if(CommonVariables.PPTStatus == showStatus.modelState) {
			for(int i=1; i<5; i++) {
				// Textures are zero-based, so TextPlane_1 to TextPlane_4 take entries 0 to 3.
				GameObject.Find("TextPlane_" + i).renderer.material.mainTexture = mInitialScene.ModelTexture[i-1];
			}
		}else {
			for(int i=1; i<5; i++) {
				GameObject.Find("TextPlane_" + i).renderer.material.mainTexture = mInitialScene.PPTTexture[i-1];
			}
		}
		// In the model state this is modelNumber, otherwise pptPutNumber. A USB model (modelNumber
		// 0) highlights no button.
		int tmpSelectedButton = 0;
		if(CommonVariables.PPTStatus == showStatus.modelState) {
			tmpSelectedButton = CommonVariables.modelNumber;
		}else {
			tmpSelectedButton = CommonVariables.pptPutNumber;
		}
		// Keeping SelectedButton in step lets CheckShapeChanging reset the right button on the
		// next tap.
		SelectedButton = tmpSelectedButton;
		for(int i=1; i<5; i++) {
			if(i==tmpSelectedButton) {
				 GameObject.Find("Circle_Button_" + i + "_mesh").renderer.material.SetColor("_Color", new Color(0.635f, 0.635f, 0.635f, 0.494f));
			}else {
				GameObject.Find("Circle_Button_" + i + "_mesh").renderer.material.SetColor("_Color", new Color(0f, 0f, 0f, 0.494f));
			}
		}
		// Type 1 marks the menu as switched on, which keeps the glow cycling and stops
		// CheckWipeOffCircle from closing it.
		if(type == 1) {
			CommonVariables.isSmartCrystalOn = true;
		}
		// Places the menu at the big point's screen position, converted to world space through the
		// SmartCrystal camera.
		GameObject.Find("GUI_Circle_Menu").transform.position = GameObject.Find("SmartCrystal").camera.ScreenToWorldPoint(new Vector3(CommonVariables.bigPointPosition.x, CommonVariables.bigPointPosition.y, 0f));
		GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].speed = 1f;
		GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"].time = 0f;
		GameObject.Find("Circle_Mesh").animation.Play("Circle_Menu_Start");
	}
}
