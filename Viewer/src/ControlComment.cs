/*
 * Drives the viewer's paint-comment mode. Hit-test handlers take a finger position, find the
 * touched interface object, and then open or close the paint menu, pick brush color and width,
 * undo, clear or request a snapshot. Strokes are DrawLine prefab instances named Draw_Line_1
 * upward under Draw_Line_Set, and CommonVariables.drawLineObjectNumber counts them, so creating,
 * undoing and clearing all find strokes by that name and number. The brush choice is held both
 * here (colorNumber and widthNumber, used to place the menu highlights) and in
 * CommonVariables.paintColor and paintWidth. Button taps light a background plane and turn it off
 * again after a 0.3 second iTween.
 */
using UnityEngine;

public class ControlComment : MonoBehaviour {

	//-------Prefab-------
	public GameObject DrawLinePrefab;
	public GameObject Button_Circle_Copy;
	public GameObject Button_CleanAll;
	public GameObject Button_Undo;
	public GameObject Button_SnapShot;
	
	/// <summary>
	/// Per-finger slots of ten entries each, filled by CreateNewDrawLine and read through
	/// getCurrentComponent; a slot holds null until that finger has started a stroke.
	/// </summary>
	private DrawLine [] currentComponent;
	private GameObject mDrawLineSet;
	private GameObject [] currentDrawLine;
	private TakeScreenShots mTakeScreenShots;
	
	private bool isStartPaintOut = false;
	private bool isSelectColorOut = false;
	/// <summary>
	/// Display scales of Button_Circle for brush widths 1 to 4, indexed by widthNumber - 1.
	/// </summary>
	private float [] circleSize;
	/// <summary>
	/// widthNumber and colorNumber are the selected width circle and color plane, both 1-based, and
	/// place the highlights when the selector opens.
	/// </summary>
	private int widthNumber = 1;
	private int colorNumber = 1;
	
	//======= "isStartPaintOut" API =======
	public bool IsStartPaintOut
	{
		get
		{
			return isStartPaintOut;
		}
		set
		{
			isStartPaintOut = value;
		}
	}
	
	//======= "isSelectColorOut" API =======
	public bool IsSelectColorOut
	{
		get
		{
			return isSelectColorOut;
		}
		set
		{
			isSelectColorOut = value;
		}
	}
	
	//call this API at ControlLine 
	public DrawLine getCurrentComponent (int fingerIndex)
	{
		// Index must be 0 to 9; returns null for a finger that has not started a stroke.
		return currentComponent[fingerIndex];
	}
	
	void Start () {
		// Ten slots, one per possible finger index.
		currentComponent = new DrawLine[10];
		currentDrawLine = new GameObject[10];
		mDrawLineSet = GameObject.Find ("Draw_Line_Set");
		mTakeScreenShots = transform.GetComponent <TakeScreenShots> ();
		circleSize = new float[]{9.67f, 19.32f, 23.77f, 29.24f};
	}
	
	void Update () {
	
	}
	
	//call this API at GestureManager.cs
	public void CheckStartPaint (Vector2 fingerPos)
	{	
		string aHitedName = PQUtility.FindHitedInterface(fingerPos);           //切線 START

		// The same button toggles: the first tap opens paint mode, and the next tap closes it and
		// deletes the strokes.
		if (aHitedName == "StartPaint")
		{
			if (!isStartPaintOut)
			{
				StartPaint();
				CommonVariables.isPenComment = false;
			}
			else
			{
			StopPaint();
			}
		}                                                           
	}        
	
	//call this API only
	public void StartPaint ()
	{
		//Judge "Button_SnapShot" or not
		InitialScene mInitialScene = GameObject.Find ("Initial_All").GetComponent <InitialScene>();                                 
		// The snapshot button on InitialScene is shown only when networkVersion is not
		// stand-alone.
		if (CommonVariables.networkVersion != "stand-alone")               //切線 START		
		{
			mInitialScene.Button_SnapShot.SetActive(true);                                                          //切線 END
		}
		
		Button_Circle_Copy.SetActive(true);
		Button_CleanAll.SetActive(true);
		Button_Undo.SetActive(true);		
		Button_SnapShot.SetActive(true);
		
		//Initial color and width of pencil
		GameObject.Find ("Button_Circle").renderer.material.SetColor("_Color", CommonVariables.paintColor);
		// Converts the stored width back to its 1-based index, e.g. paintWidth 0.02 gives 2 and
		// scale circleSize[1] = 19.32; the result must land in 1 to 4 to index circleSize.
		widthNumber = (int)(CommonVariables.paintWidth / 0.01f);
		GameObject.Find ("Button_Circle").transform.localScale = new Vector3(circleSize[widthNumber - 1], 
																circleSize[widthNumber - 1], 
																circleSize[widthNumber - 1]);					//切線 END
		
		GameObject.Find ("Paint_Menu").animation.Play("Paint_Menu_Set");
		// Speed is set after Play so the opening animation runs forward at double rate.
		GameObject.Find ("Paint_Menu").animation["Paint_Menu_Set"].speed = 2;
		
		CommonVariables.isComment = true;
		// Resetting the counter restarts stroke naming at Draw_Line_1.
		CommonVariables.drawLineObjectNumber = 0;
		isStartPaintOut = true;
	}
	
	public void StopPaint ()
	{
		//Judge "Button_SnapShot" or not
		InitialScene mInitialScene = GameObject.Find ("Initial_All").GetComponent <InitialScene>();                                 
		if (CommonVariables.networkVersion != "stand-alone")              //切線 START
		{
			mInitialScene.Button_SnapShot.SetActive(false);                                                        //切線 END
		}		
		
		Button_Circle_Copy.SetActive(false);
		Button_CleanAll.SetActive(false);
		Button_Undo.SetActive(false);
		
		// Jumping to the end and playing at speed -2 runs the opening animation backward at double
		// rate, which closes the menu.
		GameObject.Find ("Paint_Menu").animation["Paint_Menu_Set"].time = GameObject.Find ("Paint_Menu").animation["Paint_Menu_Set"].length;
		GameObject.Find ("Paint_Menu").animation["Paint_Menu_Set"].speed = -2;
		GameObject.Find ("Paint_Menu").animation.Play("Paint_Menu_Set");    
		
		// The size and color selector is closed with the same reverse trick only while it is open,
		// keeping its flag in step with the animation.
		if (isSelectColorOut)
		{
			GameObject.Find ("Select_SizeAndColor").animation["Paint_Select_SizeAndColor"].time 
												= GameObject.Find ("Select_SizeAndColor").animation["Paint_Select_SizeAndColor"].length;
			GameObject.Find ("Select_SizeAndColor").animation["Paint_Select_SizeAndColor"].speed = -2;
			GameObject.Find ("Select_SizeAndColor").animation.Play("Paint_Select_SizeAndColor");
			isSelectColorOut = false;
		}
		
		CommonVariables.isComment = false;
		// Deletes strokes Draw_Line_1 through Draw_Line_N by name, where N is the counter;
		// DestroyImmediate removes each one at once rather than at the end of the frame.
		for (int i = 1; i <= CommonVariables.drawLineObjectNumber; i++)             //刪除全部畫線圖層 START
		{
			Object.DestroyImmediate( GameObject.Find ("Draw_Line_" + i));
		}
		CommonVariables.drawLineObjectNumber = 0;
		
		isStartPaintOut = false;
	}
	
	//call this API at GestureManager.cs
	public void CheckSelectColor (Vector2 fingerPos)
	{
		// This handler does not use FindHitedInterface; it tests the Button_Circle_Copy object
		// directly, passing Paint_Menu_Camera and GUI.
		bool isSelect = PQUtility.IsHitedGameObject(fingerPos, "Button_Circle_Copy", "Paint_Menu_Camera", "GUI");
					
		if (isSelect)
		{
			if (!isSelectColorOut)									//開啟色盤動畫
			{
				// Before opening, the width and color highlights move onto the currently selected
				// Circle and pPlane, e.g. widthNumber 3 puts ButtonBG_4 on Circle3.
				GameObject.Find("ButtonBG_4").transform.localPosition = 
					GameObject.Find("Circle" + widthNumber).transform.localPosition;
				
				GameObject.Find("HighLight").transform.localPosition = 
					GameObject.Find ("pPlane" + colorNumber).transform.localPosition;
				
				GameObject.Find("Select_SizeAndColor").animation.Play("Paint_Select_SizeAndColor");
				GameObject.Find("Select_SizeAndColor").animation["Paint_Select_SizeAndColor"].speed = 2;
				isSelectColorOut = true;
			}
			else													//關閉色盤動畫
			{			
				GameObject.Find("Select_SizeAndColor").animation["Paint_Select_SizeAndColor"].time 
						= GameObject.Find("Select_SizeAndColor").animation["Paint_Select_SizeAndColor"].length;
				GameObject.Find("Select_SizeAndColor").animation["Paint_Select_SizeAndColor"].speed = -2;
				GameObject.Find("Select_SizeAndColor").animation.Play("Paint_Select_SizeAndColor");
				isSelectColorOut = false;
			}			
			
			//Button_CirCle button interface
		    PQUtility.ToggleRenderers(GameObject.Find ("ButtonBG_1").gameObject, true);	       //start bottom light
			// A zero-distance MoveAdd acts as a 0.3 second timer; its oncomplete message
			// SelectColor_Itween is sent to Plane_Assy, which turns the light off.
			iTween.MoveAdd(GameObject.Find ("Button_Circle"), iTween.Hash("amount", new Vector3(0, 0, 0),                                  
																			"oncompletetarget", 
																			GameObject.Find("Plane_Assy"),
																			"oncomplete", "SelectColor_Itween",
																			"time", 0.3f));										//end bottom light
		}
	}
	
	/// <summary>
	/// Completion callback of the iTween timer started in CheckSelectColor.
	/// </summary>
	void SelectColor_Itween ()
	{
		PQUtility.ToggleRenderers(GameObject.Find ("ButtonBG_1").gameObject, false);                      //end button bottom light
	}
	
	//call this API at GestureManager.cs
	public void CheckPaintColor (Vector2 fingerPos)
	{	
		string aHitedName = PQUtility.FindHitedInterface(fingerPos);
			
		if (aHitedName != null && aHitedName.StartsWith("pPlane"))
		{
			// Reads the single character after the six-letter pPlane prefix as the color index,
			// e.g. pPlane3 gives 3, so indices run 0 to 9.
			colorNumber = System.Convert.ToInt32(aHitedName.Substring(6, 1));
			// The color comes from the touched plane's own material, so the palette planes in the
			// scene define the available colors.
			CommonVariables.paintColor = GameObject.Find (aHitedName).renderer.material.GetColor("_Color");
			GameObject.Find ("Button_Circle").renderer.material.SetColor("_Color", CommonVariables.paintColor);
			
			iTween.MoveTo(GameObject.Find("HighLight"), iTween.Hash("position", GameObject.Find(aHitedName).transform.localPosition,
												"islocal", true,
												"time", 0.4f));
		}
	}
	
	//call this API at GestureManager.cs
	public void CheckPaintWidth (Vector2 fingerPos)
	{	
		string aHitedName = PQUtility.FindHitedInterface(fingerPos);
			
		if (aHitedName != null && aHitedName.StartsWith("Circle"))
		{
			// Parsed the same way as the color planes: Circle3 gives width 3, paintWidth 0.03 and
			// scale circleSize[2] = 23.77; circleSize has four entries, so only Circle1 to Circle4
			// fit.
			widthNumber = System.Convert.ToInt32(aHitedName.Substring(6, 1));
			CommonVariables.paintWidth = 0.01f * widthNumber;
			GameObject.Find ("Button_Circle").transform.localScale = new Vector3(circleSize[widthNumber - 1], 
																					circleSize[widthNumber - 1], 
																					circleSize[widthNumber - 1]);
			iTween.MoveTo(GameObject.Find("ButtonBG_4"), iTween.Hash("position", 
																	GameObject.Find(aHitedName).transform.localPosition,
																	"islocal", true,
																	"time", 0.4f));
		}
	}
	
	//call this API at GestureManager.cs
	public void CheckPaintUndo(Vector2 fingerPos)
	{
		string aHitedName = PQUtility.FindHitedInterface(fingerPos);

		if (aHitedName == "Button_Undo")
		{
			// Removes only the highest-numbered stroke and lowers the counter, so the next stroke
			// reuses that name; with no strokes the tap only lights the button.
			if (CommonVariables.drawLineObjectNumber > 0)           //undo last jet line START
			{
				Object.DestroyImmediate( GameObject.Find ("Draw_Line_" + (CommonVariables.drawLineObjectNumber)));
				CommonVariables.drawLineObjectNumber--;
			}
			
			PQUtility.ToggleRenderers(GameObject.Find ("ButtonBG_2").gameObject, true);        //start bottom light
			iTween.MoveAdd(GameObject.Find ("Button_Undo"), iTween.Hash("amount", new Vector3(0, 0, 0),                                  
																			"oncompletetarget", 
																			GameObject.Find("Plane_Assy"),
																			"oncomplete", "PaintUndo_Itween",
																			"time", 0.3f));									//end bottom light
		}
	}
	
	void PaintUndo_Itween ()
	{
		PQUtility.ToggleRenderers(GameObject.Find ("ButtonBG_2").gameObject, false);              //end button bottom light
	}
	
	//call this API at GestureManager.cs
	public void CheckPaintCleanAll(Vector2 fingerPos)
	{
		string aHitedName = PQUtility.FindHitedInterface(fingerPos);

		if (aHitedName == "Button_CleanAll")
		{
			// Same deletion as StopPaint, but paint mode stays open.
			for (int i = 1; i <= CommonVariables.drawLineObjectNumber; i++)             //刪除全部畫線圖層 START
			{
				Object.DestroyImmediate( GameObject.Find ("Draw_Line_" + i));
			}
			CommonVariables.drawLineObjectNumber = 0;					//刪除全部畫線圖層 END

			PQUtility.ToggleRenderers(GameObject.Find ("ButtonBG_3").gameObject, true);       //start bottom light
			iTween.MoveAdd(GameObject.Find ("Button_CleanAll"), iTween.Hash("amount", new Vector3(0, 0, 0),                                  
																			"oncompletetarget", 
																			GameObject.Find("Plane_Assy"),
																			"oncomplete", "PaintCleanAll_Itween",
																			"time", 0.3f));									//end bottom light
		}
	}
	
	void PaintCleanAll_Itween ()
	{
		PQUtility.ToggleRenderers(GameObject.Find ("ButtonBG_3").gameObject, false);              //end button bottom light
	}
	
	//call this API at GestureManager.cs
	public void CheckPaintSnapShot(Vector2 fingerPos)
	{
		string aHitedName = PQUtility.FindHitedInterface(fingerPos);
					
		if (aHitedName == "Button_SnapShot")
		{
			// Only sets a flag on TakeScreenShots; the capture itself is left to that component.
			mTakeScreenShots.WipeOffGUI = true;	
			PQUtility.ToggleRenderers(GameObject.Find ("ButtonBG_4").gameObject, true);       //start bottom light
			iTween.MoveAdd(GameObject.Find ("Button_SnapShot"), iTween.Hash("amount", new Vector3(0, 0, 0),                                  
																			"oncompletetarget", 
																			GameObject.Find("Plane_Assy"),
																			"oncomplete", "PaintSnapShot_Itween",
																			"time", 0.3f));									//end bottom light
		}
	}
	
	void PaintSnapShot_Itween ()
	{
		PQUtility.ToggleRenderers(GameObject.Find ("ButtonBG_4").gameObject, false);              //end button bottom light
	}
	
	public void CreateNewDrawLine (int fingerIndex) 										//create new draw line per finger
	{
		// Incrementing first makes names start at Draw_Line_1, matching the loops that delete 1
		// through N.
		CommonVariables.drawLineObjectNumber++;                                                     //create new draw line mesh
		// fingerIndex is the finger slot and must be 0 to 9 to fit the ten-entry arrays; a new line in
		// the same slot replaces the stored reference but leaves the old object in the scene.
		currentDrawLine[fingerIndex] = (GameObject) Instantiate (DrawLinePrefab, Vector3.zero, Quaternion.Euler(Vector3.zero));
		currentDrawLine[fingerIndex].name = "Draw_Line_" + CommonVariables.drawLineObjectNumber;
		currentDrawLine[fingerIndex].transform.parent = mDrawLineSet.transform;
		// This DrawLine is what getCurrentComponent hands out for that finger.
		currentComponent[fingerIndex] = currentDrawLine[fingerIndex].GetComponent <DrawLine>();
	}
}
