/*
 * Animates transforms from static entry points. Callers store a target transform and goal in
 * static fields, and each frame Update eases the rotation or position toward the goal or turns a
 * fixed step around the world Y axis through the origin. Because the state is static, all
 * instances share one set of moves, and each new call replaces the previous target.
 */
using UnityEngine;

public class ControlMovement : MonoBehaviour {

	//===== Variables =====
	static bool startSmoothRotate = false;
	static bool startJumpRotation = false;
	static bool startJumpPosition = false;
	static Quaternion toQuaternion;
	static Vector3 toPosition;
	static Transform rotatedTransform;
	static Transform movedTransform;
	static int mFrameCount = 0;
	static float moveSpeed;
	static Vector3 rotateAngle;
	static float mSpeed;
	
	
	
	/// <summary>
	/// Clears the static flags, so enabling an instance stops any move in progress.
	/// </summary>
	void Start () {
		startSmoothRotate = false;
		startJumpRotation = false;
		startJumpPosition = false;
		mFrameCount = 0;
	}
	

	void Update () {
	
		if (startSmoothRotate)
		{
			// Slerping by a fraction of the remaining gap each frame eases toward the goal with no
			// set end; the flag stays on until stopped.
			rotatedTransform.rotation = Quaternion.Slerp(rotatedTransform.rotation, toQuaternion, 3.0f * Time.deltaTime);
		}
		
		if (startJumpRotation)
		{
			rotatedTransform.rotation = Quaternion.Slerp(rotatedTransform.rotation, toQuaternion, mSpeed * Time.deltaTime);
		}
		
		if (startJumpPosition)
		{
			movedTransform.position = Vector3.Lerp(movedTransform.position, toPosition, mSpeed * Time.deltaTime);
		}
		
		if (mFrameCount > 0)
		{
			rotatedTransform.RotateAround(Vector3.zero, Vector3.up, moveSpeed);
			mFrameCount--;
		}
	}

	public static void StartSmoothCircleRotate(Transform mTrans, Quaternion mTo) 
	{
		rotatedTransform = mTrans;
		toQuaternion = mTo;
		startSmoothRotate = true;
	}
	
	public static void StopSmoothCircleRotate() 
	{
		startSmoothRotate = false;
	}
	
	public static void StartContentSpeedRotate(Transform mTrans, float rotateAngle, int frameCount)
	{
		rotatedTransform = mTrans;
		mFrameCount = frameCount;
		// Fixed step per frame, e.g. 90 degrees over 30 frames turns 3 degrees each Update.
		moveSpeed = rotateAngle / frameCount;
	}
	
	public static void StartJumpRotation(Transform mTrans, Quaternion mTo) 
	{
		rotatedTransform = mTrans;
		toQuaternion = mTo;
		// No speed is set here; it uses the mSpeed left by the last StartJumpPosition.
		startJumpRotation = true;
	}
	
	public static void StartJumpPosition(Transform mTrans, Vector3 mTo, bool isBack) 
	{
		movedTransform = mTrans;
		toPosition = mTo;
		if (isBack)
		{
			mSpeed = 6.0f;	
		}	
		else
		{
			mSpeed = 3.0f;
		}
		startJumpPosition = true;
	}
	
	public static void stopJump()
	{
		startJumpPosition = false;
		startJumpRotation = false;
	}

}
