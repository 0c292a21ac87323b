/*
 * Handles pinch zoom and drag of the flown-out plane's child, and springs it back when it is
 * released out of range. InitToZoomState captures the starting scale and finger distance,
 * ZoomingThePlane rescales on each move, and ExitZoomingState flags a scale rebound.
 * InitPinchMoving, PinchMoveing and ExitPinchMoving do the same for position. While
 * CommonVariables.isZoomingStateUpdate is set, Update eases the flagged values back into range.
 * CheckExitZoomState and ExitToShowState return to the showing state.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Linq;
using System;


public class ZoomingStateTouch : MonoBehaviour{
	
	/// <summary>
	/// Counts updated frames since ExitZoomingState, capped at 35; PinchMoveing only moves the
	/// plane once this count is past 30.
	/// </summary>
	private int frameCounter;
	
	private bool isPinch = false;
	private float beginDistance;
	
	private ShowingPlaneTouch mShowTouch;
	private TouchTransmit mTouchTransmit;
	private CreateObjects mCreateObjects;
	private ControlComment mControlComment;
	
	private Vector3 mBeginScale,mBeginPosition,mPlaneScale,mPlanePosition,
		            minScale,maxScale,screenPosition, screenCenterPosition;
	
	private float distanceToCamera;
	
	private Vector2 moveDistance;
	
	private Vector2 moveDelta;
	
	private Camera cameraLookAnimPlane;
		
	public bool IsPinch
	{
		get{return isPinch;}
		set{isPinch = value;}
	}
	
	void Start () {
		isPinch = false;
		frameCounter = 0;
		mCreateObjects = transform.GetComponent<CreateObjects>();
		mShowTouch = transform.GetComponent<ShowingPlaneTouch>();
		mTouchTransmit = transform.GetComponent<TouchTransmit>();
		mControlComment =  transform.GetComponent<ControlComment>();

	}
	
	void Update () {
		if(CommonVariables.isZoomingStateUpdate)
		{
		  if(frameCounter<35)
		    frameCounter++; 
			
		  if(CommonVariables.PPTStatus == showStatus.zoomingState 
				   || CommonVariables.PPTStatus == showStatus.showingPlane)
		  {
			// Each Lerp moves the scale a fraction of the way per frame (4 or 6 times deltaTime)
			// and stops once x is back inside the bounds.
			if(startScaleRebound)
			{
				if(mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale.x<minBound)
					mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale = 
			  		Vector3.Lerp(mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale,
				    minScale,4.0f * Time.deltaTime);
			}
				
			if(startScaleRebound)
			{
				if(mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale.x>maxBound)
					mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale = 
					  Vector3.Lerp(mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale, 
					maxScale,6.0f * Time.deltaTime);
			}
				
			if(startPositionRebound)
			{
			    // The target is the world point at the screen centre, at the child's depth from
			    // this camera.
			    cameraLookAnimPlane = GameObject.Find("Main Camera_for_Flyout plane").camera;
			    float distance = Mathf.Abs(mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).position.z - 
						      cameraLookAnimPlane.transform.position.z);
				screenCenterPosition = cameraLookAnimPlane.ScreenToWorldPoint
					   (new Vector3(Screen.width/2, Screen.height/2, distance));
			    screenCenterPosition.z = mShowTouch.AnimGameObject.transform.position.z;
				// Subtracting the child's vertical offset, captured in InitToZoomState, centres
				// the child rather than its parent.
				screenCenterPosition.y = screenCenterPosition.y - mBeginPosition.y;
                mShowTouch.AnimGameObject.transform.position = 
		             Vector3.Lerp(mShowTouch.AnimGameObject.transform.position, 
					screenCenterPosition,2.0f * Time.deltaTime);
			}
		  }
		}
	}
	
	
    /// <summary>
    /// The exit methods set these flags and only the matching init methods clear them, so the
    /// easing continues until the next gesture.
    /// </summary>
    private bool startScaleRebound = false;
    private bool startPositionRebound = false;
	
	public void InitToZoomState(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		isPinch = true;
		if(CommonVariables.isComment && CommonVariables.isPenComment)
		{
			CommonVariables.isComment = false;
			mControlComment.StopPaint();
		}
		
		// The bounds apply to localScale.x. With showRatio 0.5, maxBound is 2.0 and minBound is
		// 0.8, and minScale becomes (0.8, 1.6, 1), which keeps the x-to-y ratio equal to
		// showRatio.
		if(CommonVariables.showRatio > 1.0f){
		  maxBound = 4.0f;
		  minBound = 1.6f;
		}
		else{
		  maxBound = 4.0f * CommonVariables.showRatio;
		  minBound = 1.6f * CommonVariables.showRatio;
		}
		
		minScale = new Vector3(minBound, minBound/CommonVariables.showRatio, 1);
		maxScale = new Vector3(maxBound, maxBound/CommonVariables.showRatio, 1);
		
	    beginDistance = Vector2.Distance(fingerPos1, fingerPos2);
				
	    mBeginScale = mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale;
	    mBeginPosition = mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).position - mShowTouch.AnimGameObject.transform.position;
		
		startScaleRebound = false;
				
	}
	
	public void ZoomingThePlane(Vector2 fingerPos1, Vector2 fingerPos2)
	{
				
		Vector2 pinchCenter =  (fingerPos1 + fingerPos2)/2;
		if(PQUtility.IsHitedPlane(pinchCenter,mShowTouch.AnimGameObject,
				"Main Camera_for_Flyout plane", "Plane_Anim"))
		{
			// This is the ratio of the current finger distance to the starting one: going from 100
			// to 150 pixels gives 1.5, applied to both axes of the starting scale.
			float scaleFactor = Vector2.Distance(fingerPos1,fingerPos2)/beginDistance;
			mPlaneScale.x = mBeginScale.x * scaleFactor;
			mPlaneScale.y = mBeginScale.y * scaleFactor;
			mPlaneScale.z = 1;
			
			// A scale outside the wide band from half minBound to twice maxBound (0.8 to 8 with
			// bounds 1.6 and 4) is not applied; on release, the rebound pulls back anything
			// outside the narrow band.
			if(mPlaneScale.x < ( maxBound * 2.0f) 
			   && mPlaneScale.x > ( minBound /2.0f))
			  mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale = mPlaneScale;
			
		}
		
		
	}
	
	public void ExitZoomingState()
	{
					
		isPinch = false;
		beginDistance = 0;
		frameCounter = 0;
		
		if(mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale.x > maxBound
			 || mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale.x < minBound)
			startScaleRebound = true;
	}
	
	public Vector2 MoveDistance{
			set{
				moveDistance = value;
			}
	}
		
		
	
		
	public void PinchMoveing(Vector2 fingerPos, Vector2 delta)
	    {
		  if(CommonVariables.isComment && CommonVariables.isPenComment)
		  {
			CommonVariables.isComment = false;
			mControlComment.StopPaint();
		  }
		
		  // Deltas add up across calls; the MoveDistance setter is the only other way this value
		  // changes.
		  moveDistance += delta;
		  if(frameCounter > 30 
			&& PQUtility.IsHitedPlane(fingerPos, mShowTouch.AnimGameObject, 
				"Main Camera_for_Flyout plane", "Plane_Anim"))
		    {
			      // The offset is 1/1000 of the pixel drag, with x reversed: a drag of (200, -100)
			      // moves the plane by (-0.2, -0.1).
			      mPlanePosition.x = mTouchTransmit.AnimBeginPosition.x  - moveDistance.x/1000.0f;
			      mPlanePosition.y = mTouchTransmit.AnimBeginPosition.y  + moveDistance.y/1000.0f;
			      mPlanePosition.z = mTouchTransmit.AnimBeginPosition.z;
			
			      cameraLookAnimPlane = GameObject.Find("Main Camera_for_Flyout plane").camera;
			
			      screenPosition = cameraLookAnimPlane.WorldToScreenPoint(mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).position); 
			      // The plane moves only while the child's current screen position stays within
			      // moveBound pixels beyond the screen edges.
			      if(screenPosition.x > -moveBoundX && screenPosition.x < Screen.width + moveBoundX
				      && screenPosition.y > -moveBoundY && screenPosition.y < Screen.height + moveBoundY)
			         mShowTouch.AnimGameObject.transform.position = mPlanePosition;

		    }
		
	}

	
	float maxBound, minBound, moveBoundX, moveBoundY;
	
	public void InitPinchMoving()
	{
		startPositionRebound = false;
		
		// A wider vertical margin of 700 pixels applies when showRatio is at most 1.
		if(CommonVariables.showRatio > 1.0f){
		  moveBoundX = 100.0f;
		  moveBoundY = 100.0f; }
		else{
		  moveBoundX = 100.0f;
		  moveBoundY = 700.0f;}
		
		if(CommonVariables.isComment && CommonVariables.isPenComment)
		{
			CommonVariables.isComment = false;
			mControlComment.StopPaint();
		}
	}
	
	public void ExitPinchMoving()
	{
	   cameraLookAnimPlane = GameObject.Find("Main Camera_for_Flyout plane").camera;
	   screenPosition = cameraLookAnimPlane.WorldToScreenPoint
		         (mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).position);
	    // The rebound margins are 100 pixels tighter than the drag margins: 0 on every side when
	    // showRatio exceeds 1, and 600 vertically otherwise.
	    if(screenPosition.x < -(moveBoundX - 100.0f) || screenPosition.x > Screen.width + (moveBoundX - 100.0f)
				  || screenPosition.y < -(moveBoundY-100.0f) || screenPosition.y > Screen.height + (moveBoundY-100.0f))
		  startPositionRebound = true;
	}
	
	public void CheckExitZoomState(Vector2 fingerPos)
		{
		  if(CommonVariables.isComment && CommonVariables.isPenComment)
		  {
			CommonVariables.isComment = false;
			mControlComment.StopPaint();
		  }
			string hitedGameObjName = PQUtility.FindHitedGameObject(fingerPos,
				     "Plane_Anim", "Main Camera_for_Flyout plane");
			string hitedGuiName = PQUtility.FindHitedGameObject(fingerPos, 
					"GUI", "bottom ui Camera");
			// A tap anywhere except Plane_Near_Anim or a GUI element whose name contains "Arrow"
			// leaves the zoom state.
			if(hitedGameObjName != "Plane_Near_Anim"  
		            && (hitedGuiName == null ||!hitedGuiName.Contains("Arrow"))){
               ExitToShowState();
			}
		}
		
	     /// <summary>
	     /// Restores the jump-out position and base scale. Arrow_2 is shown unless plane 1 is
	     /// showing, and Arrow_1 unless the last plane (picNumber) is showing.
	     /// </summary>
	     public void ExitToShowState()
	    {
		    mShowTouch.AnimGameObject.transform.position = mShowTouch.JumpOutPosition;
		    CommonVariables.PPTStatus = showStatus.showingPlane;
		    mCreateObjects.GetPlaneChild(mShowTouch.AnimGameObject).localScale = mCreateObjects.PlaneScale;
		    if(CommonVariables.showingPlaneNum != 1){
				PQUtility.ToggleRenderers(GameObject.Find("Arrow_2"),true);
		    	CommonVariables.isAllowArrow = true;
		    }
		    if(CommonVariables.showingPlaneNum != CommonVariables.picNumber){
				PQUtility.ToggleRenderers(GameObject.Find("Arrow_1"),true);
		    	CommonVariables.isAllowArrow = true;
		    }		    
	    }
	
		
		

}
