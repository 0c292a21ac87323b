/*
 * Shows one column of file titles with an animated icon, a colored plane and drag-to-scroll. The
 * constructor instantiates the prefab and subscribes to global gesture events, so every live list
 * hears every gesture and filters drags by hit-testing its own background. SetPlaneIcon must run
 * before SetFileTitles, since titles are named from the icon path; Update then cycles icon frames
 * and plays rebound tweens that the drag-end handler requests through two flags. A tap on a title
 * either opens a model file or uploads the file, and DestoryFileList undoes the subscriptions and
 * removes the objects.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class FileList : PQBehaviour {
	
	private GameObject fileListObject;

	private GameObject fileIconPlane;

	private GameObject fileTitles;

	private GameObject backGround;

	private string relativePath;

	private int frameNumber;

	private bool startAnimation;

	/// <summary>
	/// speed is how many updates each icon frame stays; speedCounter counts those updates; counter
	/// is the current frame number, starting at 1.
	/// </summary>
	private int speed = 1, speedCounter = 1, counter = 1;

	/// <summary>
	/// Count of titles in savedFileName; zero disables dragging.
	/// </summary>
	private int fileNumber;

	private List<string> savedFileName;

	private Vector3 tmpPosition;

	private float moveSpeed;

	private bool beginSlowAction;

	/// <summary>
	/// Set by OnFingerDragEnd and consumed once by Update, which starts the matching tween and
	/// clears the flag.
	/// </summary>
	private bool startPositionBeginRebound;
	private bool startPositionEndRebound;

	[DllImport("PQGenPNG", CharSet = CharSet.Unicode)]
	public static extern void GeneratePNGWithSize(string str, string filename, int width, int height);


	public FileList(string fileListName) {
		// Register 'Drag' event.
		FingerGestures.OnFingerDragBegin    += OnFingerDragBegin;
		FingerGestures.OnFingerDragMove     += OnFingerDragMove;
		FingerGestures.OnFingerDragEnd      += OnFingerDragEnd;
		FingerGestures.OnFingerTap    		+= OnFingerTap;

		fileListObject = (GameObject)Object.Instantiate(
			(Resources.Load("prefabs/file_list")));
		fileListObject.name = fileListName;

		// Requires a "showing_file_set" object in the scene, and the prefab must contain the
		// children looked up below.
		fileListObject.transform.parent = GameObject.Find("showing_file_set").transform;
		fileTitles = fileListObject.transform.FindChild ("file_titles").gameObject;

		backGround = fileListObject.transform.FindChild ("backgroud_plane").gameObject;

		startPositionBeginRebound = false;
		startPositionEndRebound = false;
		beginSlowAction = false;
	}


	public void SetPosition(Vector3 position)
	{
		fileListObject.transform.localPosition = position;
	}

	public void SetPlaneColor(Color color)
	{
		fileListObject.transform.FindChild("file_color_plane").renderer.material.SetColor("_Color", color);
	}

	public void SetPlaneIcon(string mRelativePath, int mSpeed, int mFrameNumber)
	{
		relativePath = mRelativePath;
		speed = mSpeed;
		frameNumber = mFrameNumber;
		startAnimation = true;
		fileIconPlane = fileListObject.transform.FindChild("file_icon_plane").gameObject;
	}

	public void SetFileTitles(List<string> fileNames)
	{
		savedFileName = fileNames;
		fileNumber = fileNames.Count;
		GameObject currentFile;
		// The first title sits at local y 0.637 and each next one 0.19 lower, so title k is at
		// 0.637 - 0.19*(k-1).
		Vector3 localPositioin = new Vector3(-1.65F, 0.637F, 2.199F);
		int index = 1;
		foreach (string name in fileNames)
		{
			currentFile = (GameObject)Object.Instantiate(
				(Resources.Load("prefabs/showing_file")));
			currentFile.transform.parent = fileTitles.transform;
			currentFile.transform.localPosition = localPositioin;
			// Gives names like "ppt_1" for icon path "ppt/PPT_Animation_1_"; the drag handlers
			// find the first and last titles by these names.
			currentFile.name = relativePath.Substring(0, 3) + "_" + index ;
			// The tag and layer let the tap handler's tag raycast find this cube.
			currentFile.transform.FindChild("pCube1").gameObject.tag = "Showing_file";
			currentFile.transform.FindChild("pCube1").gameObject.layer = 18;

			// The native call renders the bare file name into one shared PNG, which is loaded at
			// once as this title's texture before the next iteration overwrites it.
			GeneratePNGWithSize(Path.GetFileName(name), Application.dataPath+ "//Config//title.png", 1700, 256);
			currentFile.transform.FindChild("pCube1").renderer.material.mainTexture = 
				PQUtility.LoadFileTexutreARGBWinNT(Application.dataPath+ "//Config//title.png");
			// Renaming the cube to the full path lets OnFingerTap read the path straight from the
			// hit object's name.
			currentFile.transform.FindChild("pCube1").gameObject.name = name;

			localPositioin.y = localPositioin.y - 0.19F;
			index++;
		}
	}


	public override void Update() {
		if (startAnimation)
		{
			// The texture is reloaded on every update, even when the frame number is unchanged.
			fileIconPlane.renderer.material.mainTexture = (Texture2D)
				Resources.Load("textures/" + relativePath + counter);
			// Frames cycle from 1 to frameNumber; with speed 2 each frame is shown for two
			// updates. The last frame wraps to 0 just before the step up to 1.
			if (counter == frameNumber && speedCounter == speed)
			{
				counter = 0;
			}
			if (speedCounter == speed)
			{
				counter ++;
				speedCounter = 1;
			}
			else
			{
				speedCounter ++;
			}
		}
		if (startPositionBeginRebound)
		{
			tmpPosition = fileTitles.transform.position;
			tmpPosition.y = -0.13F;
			iTween.MoveTo(fileTitles, tmpPosition, 0.8F);			
			startPositionBeginRebound = false;
		}
		if (startPositionEndRebound)
		{
			tmpPosition = fileTitles.transform.position;
			if (fileNumber >= 9)
			{
				// The rest position for long lists rises 0.19, one row, for each title past the
				// ninth; 12 titles give -0.12 + 0.19*3 = 0.45.
				tmpPosition.y = -0.12F + 0.19F * (fileNumber - 9);
			}
			else
			{
				tmpPosition.y = -0.13F;
			}
			iTween.MoveTo(fileTitles, tmpPosition, 0.8F);
			startPositionEndRebound = false;
		}
	}

	void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// Any rebound tween in progress is stopped so the drag moves the titles directly.
		iTween.Stop(fileTitles);
	}

	void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (fileNumber == 0)
		{
			return;
		}
		// Only a drag over this list's own background scrolls it, since all lists receive the same
		// event.
		bool isHited = PQUtility.IsHitedGameObject(fingerPos, "showing_file_camera", backGround);
		if (isHited)
		{
			// A 60-pixel vertical move shifts the titles by 0.1 units.
			moveSpeed = delta.y / 600f;
			if (fileNumber >= 9)
			{
				// If the first title has dropped below 0.314 or the last has risen above the
				// limit, any further drag leaves the column in place; only a rebound tween moves
				// it back.
				if (fileTitles.transform.FindChild(relativePath.Substring(0, 3) + "_1").transform.position.y < 0.314F ||
				    fileTitles.transform.FindChild(relativePath.Substring(0, 3) + "_" + fileNumber).transform.position.y > -0.808F)
				{
					moveSpeed = 0f;
				}
			}
			else
			{
				// Short lists use a higher bottom limit, one row higher per missing title; 5
				// titles give -0.808 + 0.19*4 = -0.048.
				if (fileTitles.transform.FindChild(relativePath.Substring(0, 3) + "_1").transform.position.y < 0.314F ||
				    fileTitles.transform.FindChild(relativePath.Substring(0, 3) + "_" + fileNumber).transform.position.y > -0.808F + 0.19F * (9 - fileNumber))
				{
					moveSpeed = 0f;
				}
			}
			tmpPosition = fileTitles.transform.position;
			tmpPosition.y += moveSpeed;
			fileTitles.transform.position = tmpPosition;
		}
	}

	void OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
		if (fileNumber == 0)
		{
			return;
		}
		// A first title below 0.507 requests the return to the top position.
		if (fileTitles.transform.FindChild(relativePath.Substring(0, 3) + "_1").transform.position.y < 0.507F)
		{
			startPositionBeginRebound = true;
		}

		// The threshold for the last title is -1.0, raised by 0.19 per title under nine when the
		// shared menu item count is below 8.
		if (CommonVariables.currentMenuItems >= 8)
		{
			if (fileTitles.transform.FindChild(relativePath.Substring(0, 3) + "_" + fileNumber).transform.position.y > -1.0F)
			{
				startPositionEndRebound = true;
			}
		}
		else 
		{		
			if (fileTitles.transform.FindChild(relativePath.Substring(0, 3) + "_" + fileNumber).transform.position.y > (-1.0 + 0.19F * (9 - fileNumber)))
			{
				startPositionEndRebound = true;
			}
		}
	}

	void OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
	{
		Debug.Log ("tap");
		// Check whether the file name is hit.
		string hitedFile = PQUtility.PQFindHitObjectByTag(fingerPos, "Showing_file", "showing_file_camera");
		string maskedPlane = PQUtility.PQFindHitObjectByTag(fingerPos, "Masks", "showing_file_camera");
		// A hit counts only if its name is one of this list's paths and no object tagged "Masks"
		// is under the finger, so covered titles and titles of other lists are ignored.
		if (hitedFile != null && savedFileName.Contains(hitedFile) && maskedPlane == null)
		{
			CommonVariables.isChangingFileUSB = true;
			Debug.Log ("tap");
			// The comparison is case-sensitive, so only a lowercase ".assetbundle" goes the model
			// route; every other file is uploaded.
			if (Path.GetExtension(hitedFile).Equals(".assetbundle"))
			{
				CommonVariables.isUSBModelFile = true;
				CommonVariables.USBModelFilePath = hitedFile;
				SmartCrystalControl mSmartCrystalControl = GameObject.Find("Initial_All").GetComponent<SmartCrystalControl>();
				Debug.Log (CommonVariables.PPTStatus);
				// The transition to model display depends on what is showing now: a model,
				// nothing, or anything else.
				if (CommonVariables.PPTStatus == showStatus.modelState)
				{
					mSmartCrystalControl.ModelToModelState();			                                                      
				}
				else if (CommonVariables.PPTStatus == showStatus.emptyState)
				{
					mSmartCrystalControl.EmptyToModelState(1);
				}
				else
				{
					mSmartCrystalControl.PPTToModelState(1);
				}
			}
			else
			{
				UploadFileToServer uploadFileToServer = new UploadFileToServer(hitedFile);
				
				uploadFileToServer.startUpload();
				uploadFileToServer.UploadCompleteEvent += PQUtility.OnUploadComplete;
				// The loading plane is shown once the upload has started.
				PQUtility.ToggleRenderers(GameObject.Find("black_loading_plane"), true);
			}	
			
			// Stop the USB.
			// Anti to mistake-open
			CommonVariables.usbDeviceMonitor.StopDevice();
		}
	}

	public void DestoryFileList()
	{
		FingerGestures.OnFingerDragBegin    -= OnFingerDragBegin;
		FingerGestures.OnFingerDragMove     -= OnFingerDragMove;
		FingerGestures.OnFingerDragEnd      -= OnFingerDragEnd;
		FingerGestures.OnFingerTap    		-= OnFingerTap;
		startAnimation = false;
		if (fileTitles != null)
		{
			// Object.Destroy takes effect at the end of the frame, so childCount and the indexes
			// stay stable during this loop.
			for (int index = 0; index < fileTitles.transform.childCount; ++ index) 
			{
				GameObject child = fileTitles.transform.GetChild(index).gameObject;
				Object.Destroy(child);
			}
		}
		Object.Destroy(fileListObject);
	}

}
