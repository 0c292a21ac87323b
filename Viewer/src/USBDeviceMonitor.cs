/*
 * Polls the logical drives on a background thread and, when a new drive appears, collects office
 * documents and asset bundles from it and shows them through ArrangeFileObjects on the main
 * thread. StartMonitor records the drives already present, and CheckDrives then compares a fresh
 * snapshot against the last one every 100 ms. Opening and closing the file view run as camera
 * event chains: SwitchToDim, then OnAfterDimEvent or OffAfterDimEvent, then SwitchToBright, then
 * AfterBrightEvent. Each handler unsubscribes itself after it fires.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System;
using System.Threading;
using Debug = UnityEngine.Debug;

public class USBDeviceMonitor{
   
  private List<string> newDrives;
	
  private List<string> oldDrives;
	
  /// <summary>
  /// These extensions are lower case, and ListFiles lower-cases each file's extension before the
  /// lookup, so ".DOCX" also matches.
  /// </summary>
  private List<string> extensions = new List<string>(new string[]{".doc",".docx",".xls",".xlsx",".ppt",".pptx",".assetbundle"});
		
  private List<string> documentFiles;
	
  private  ArrangeFileObjects arrangeFileObjects;
  
  private  PQCameraSwitch cameraSwitch;
  
  private  InitialScene mInitialScene;
  
  private ShowingPlaneTouch mShowTouch;
  
  /// <summary>
  /// Only StartDevice clears this and only AfterBrightEvent sets it again, so USB button taps are
  /// ignored until a dim-and-brighten cycle finishes.
  /// </summary>
  private bool canTouchButton = true;
		
	/// <summary>
	/// Both scene objects are looked up once here, so Initial_All and Plane_Assy must exist when
	/// the monitor is built.
	/// </summary>
	public USBDeviceMonitor ()
	{         
	   newDrives = new List<string>();
	   oldDrives = new List<string>();
	   documentFiles = new List<string>();
	   mInitialScene = GameObject.Find("Initial_All").GetComponent<InitialScene>();
	   mShowTouch = GameObject.Find("Plane_Assy").GetComponent<ShowingPlaneTouch>();
	}
	
	public void StartMonitor(){

		// Drives present at start are recorded as known, so only drives inserted later open the
		// file view.
		foreach(string drive in Directory.GetLogicalDrives())
			 oldDrives.Add(drive);
		UnityThreadHelper.CreateThread(() =>{
			CheckDrives();
		   });

	}
		
	private void CheckDrives()
	{
	  while(true)
	  {
		         
		  
	     newDrives.Clear();
		 foreach(string drive in Directory.GetLogicalDrives())
	     {
	            newDrives.Add(drive);
                if(!oldDrives.Contains(drive))
	            {
					CommonVariables.canTransmitTouch = false;
					CommonVariables.isShowingPlaneUpdate = true;
				    CommonVariables.isUSBDeviceExist = true;
				    CommonVariables.USBDriveName = drive;
					// The drive is scanned on this polling thread before any scene work is
					// dispatched.
					ListFiles(new DirectoryInfo(drive), 0);
			        // The scene changes go to the dispatcher, and Wait blocks the polling thread
			        // until they finish, so documentFiles is cleared only after ArrangeFileObjects
			        // has been built from it.
			        var task = UnityThreadHelper.Dispatcher.Dispatch(() =>{
						if(cameraSwitch == null){
							cameraSwitch = new PQCameraSwitch();
						}
						cameraSwitch.SwitchToDim();
						if(CommonVariables.PPTStatus == showStatus.showingPlane 
							|| CommonVariables.PPTStatus == showStatus.zoomingState)
						{
						   if(CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
						    mShowTouch.NearPlaneJumpBackActions(50);
						   if(CommonVariables.BeforeJumpOutStatus == showStatus.combineState)
							mShowTouch.WallPlaneJumpBackActions(50);
						}
						cameraSwitch.DimCompleteEvent+=new PQCameraSwitch.DimCompleteEventHandler(OnAfterDimEvent);
						if(arrangeFileObjects != null){
							arrangeFileObjects.destoryArrange();
						}
						arrangeFileObjects = new ArrangeFileObjects(documentFiles);
						arrangeFileObjects.startArrange();
						GameObject.Find("Initial_All").GetComponent<InitialScene>().Button_USB.SetActive(true);
					   });
					 task.Wait();
					 
					 documentFiles.Clear();
				}
			  }
		  

		 foreach(string driveName in oldDrives)
		 {
			// Removal is handled only if an arrangement exists, and only for the drive named in
			// USBDriveName.
			if(arrangeFileObjects != null && !newDrives.Contains(driveName))
			{
					var removalTask = UnityThreadHelper.Dispatcher.Dispatch(() =>{
					    if(CommonVariables.USBDriveName.Equals(driveName)){
							mInitialScene.Button_Clear.SetActive(true);
						    CommonVariables.isUSBDeviceExist = false;
							GameObject.Find("Initial_All").GetComponent<InitialScene>().Button_USB.SetActive(false);
							StopDevice();
						}
					   });
					removalTask.Wait();
			}
		  }
        
		oldDrives.Clear();
		 
		foreach(string drive in newDrives)
			  oldDrives.Add(drive);
		 
		Thread.Sleep(100);
		}
  }
	
   /// <summary>
   /// Starts the closing chain: dim, then OffAfterDimEvent tears down the arrangement and brightens
   /// the camera.
   /// </summary>
   public void StopDevice()
	{
       CommonVariables.isUSBMenuOut = false;
       if(cameraSwitch == null){
	  	   cameraSwitch = new PQCameraSwitch();
	   }
	   cameraSwitch.SwitchToDim();
	   cameraSwitch.DimCompleteEvent+=new PQCameraSwitch.DimCompleteEventHandler(OffAfterDimEvent);
   }
	
   /// <summary>
   /// Opens or closes the file view when the touch hits the USB button. The touch is ignored while
   /// a previous toggle or a file change is still in progress.
   /// </summary>
   public void StartDevice(Vector2 fingerPos)
	{
		    string hitedName = PQUtility.FindHitedGameObject(fingerPos, "GUI", "bottom ui Camera");
		    if(hitedName == "usb_button_image" && canTouchButton && !CommonVariables.isChangingFileUSB){
				canTouchButton = false;
		      if(!CommonVariables.isUSBMenuOut){
				CommonVariables.canTransmitTouch = false;
				CommonVariables.isShowingPlaneUpdate = true;
				if(CommonVariables.PPTStatus == showStatus.showingPlane 
						|| CommonVariables.PPTStatus == showStatus.zoomingState)
				{
				  if(CommonVariables.BeforeJumpOutStatus == showStatus.rotatingRibbon)
					mShowTouch.NearPlaneJumpBackActions(50);
				   if(CommonVariables.BeforeJumpOutStatus == showStatus.combineState)
					mShowTouch.WallPlaneJumpBackActions(50);
				}
				   if(cameraSwitch == null){
	  	            cameraSwitch = new PQCameraSwitch();
	               }
				   cameraSwitch.SwitchToDim();
				   cameraSwitch.DimCompleteEvent+=new PQCameraSwitch.DimCompleteEventHandler(OnAfterDimEvent);
                 arrangeFileObjects.startArrange();				 
			  }
		    else
		    {
		      StopDevice();
			  mInitialScene.Button_Clear.SetActive(true);
		    }
	     }
	}
	
	/// <summary>
	/// Runs when the closing dim completes: it re-enables touch transmission, destroys the file
	/// objects, hides both file cameras and brightens the camera.
	/// </summary>
	public void OffAfterDimEvent()
	{
		CommonVariables.canTransmitTouch = true;
		arrangeFileObjects.destoryArrange();
		InitialScene mInitial = GameObject.Find("Initial_All").GetComponent<InitialScene>();
		mInitial.File_Show_Camera.SetActive(false);
		mInitial.Background_Show_Camera.SetActive(false);
		cameraSwitch.SwitchToBright();
		cameraSwitch.BrightCompleteEvent+=new PQCameraSwitch.BrightCompleteEventHandler(AfterBrightEvent);
		cameraSwitch.DimCompleteEvent-=new PQCameraSwitch.DimCompleteEventHandler(OffAfterDimEvent);
	}

    /// <summary>
    /// Runs when the opening dim completes: it hides the clear button, marks the USB menu as out,
    /// calls MenuDisappear if the GUI menu is out, and shows both file cameras.
    /// </summary>
    public void OnAfterDimEvent()
	{
		mInitialScene.Button_Clear.SetActive(false);
		CommonVariables.isUSBMenuOut = true;
		GUITouch mGUITouch = GameObject.Find("Plane_Assy").GetComponent<GUITouch>();
		if(mGUITouch.IsOut)
			mGUITouch.MenuDisappear();
		mGUITouch.IsOut = false;
		mInitialScene.File_Show_Camera.SetActive(true);
		mInitialScene.Background_Show_Camera.SetActive(true);
		cameraSwitch.SwitchToBright();
		cameraSwitch.BrightCompleteEvent+=new PQCameraSwitch.BrightCompleteEventHandler(AfterBrightEvent);
		cameraSwitch.DimCompleteEvent-=new PQCameraSwitch.DimCompleteEventHandler(OnAfterDimEvent);
	}
	
	public void AfterBrightEvent()
	{
	  // Removing a newly created delegate works because C# delegates compare equal by target and
	  // method.
	  cameraSwitch.BrightCompleteEvent-=new PQCameraSwitch.BrightCompleteEventHandler(AfterBrightEvent);
	  canTouchButton = true;
	}	
		
	/// <summary>
	/// Recursively adds matching file paths to documentFiles. The root is layer 0 and anything past
	/// layer 3 is skipped, so the root and three nested folder levels are searched.
	/// </summary>
	public void ListFiles(FileSystemInfo info, int layer) { 
	 if(layer>3)
		return;
     if (!info.Exists) return; 
     DirectoryInfo dir = info as DirectoryInfo; 
          
     //不是目录  
     if (dir == null)
 		return;
		
     FileSystemInfo[] files = null;
	 // An unreadable directory is logged and skipped, and the rest of the scan continues.
	 try{
          files = dir.GetFileSystemInfos(); 
	 }
	 catch(Exception e){
		 Debug.Log(e.Message);
		 return;
	 }
     for (int i = 0; i < files.Length; i++) 
     { 
       FileInfo file = files[i] as FileInfo;
         if (file != null) 
         { 
           if(extensions.Contains(file.Extension.ToLower()))
		     documentFiles.Add(file.FullName);
         } 
         else
         { 
             ListFiles(files[i], layer+1); //开始递归 
         } 
       
     } 
  }
			
}
