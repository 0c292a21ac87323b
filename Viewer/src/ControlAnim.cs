using UnityEngine;
using System;
/*******************************************************************
 * 功能：控制跳出状态效果，动画
********************************************************************/
public class ControlAnim
{

		static GameObject mGameObject;
		static Vector3 diffPosition;

		static Vector3 Position, startPosition;
		static Vector3 deltaPosition, currentPosition, deltaPositionPerMill;
		static Quaternion targetRotation, startRotation;
		static Quaternion deltaRotation, currentRotation, deltaRotationPerMill;

		static float deltaTime, animTime;
		static int CurrentTime, animStartTime;
		private static CreateObjects mCreateObjects;

		public static void InitTransform (Transform mTransform, bool back, float alpha) {//读取需要的数据
				mCreateObjects = GameObject.Find ("Plane_Assy").transform.GetComponent<CreateObjects> ();
				mGameObject = GameObject.Find ("Fake_Anim_Object");
				startPosition = mTransform.position;//这是当前状态
				startRotation = mTransform.rotation;
				// The clip length is converted from seconds to milliseconds because elapsed time
				// is measured in milliseconds.
				animTime = mGameObject.animation ["Test Out"].length * 1000f;
				if (!back) 
		{//动画播放的目标状态
					deltaPosition.x = 0.0f - startPosition.x;
					deltaPosition.y = 0.3470f - startPosition.y;
					deltaPosition.z = 5.05f - startPosition.z;
					// Facing the viewer there, as a near plane at angle 0.
					targetRotation = Quaternion.identity;
				}
		else 
		{//动画播放的目标状态
					deltaPosition.x = 0.0f;
					deltaPosition.y = 0.0f;
					deltaPosition.z = 0.0f;
					targetRotation = startRotation;
				}
				// Per-millisecond rates. The full offset is subtracted at time 0 and rate ×
				// elapsed is added back, which cancels it exactly when elapsed reaches animTime.
				deltaPositionPerMill.x = deltaPosition.x / animTime;
				deltaPositionPerMill.y = deltaPosition.y / animTime;
				deltaPositionPerMill.z = deltaPosition.z / animTime;
				deltaRotation.x = targetRotation.x - startRotation.x;
				deltaRotation.y = targetRotation.y - startRotation.y;
				deltaRotation.z = targetRotation.z - startRotation.z;
				deltaRotation.w = targetRotation.w - startRotation.w;
				deltaRotationPerMill.x = deltaRotation.x / animTime;
				deltaRotationPerMill.y = deltaRotation.y / animTime;
				deltaRotationPerMill.z = deltaRotation.z / animTime;
				deltaRotationPerMill.w = deltaRotation.w / animTime;
		}

		/// <summary>
		/// True until the first playing frame stores animStartTime; it is set again once the clip
		/// stops, so the next playback starts its own clock.
		/// </summary>
		static bool firstTime = true;
		//采用过渡值来播放动画，为了解决卡顿的问题
		public static void TransformUpdate(Transform mTransform){
			if (mGameObject.animation.isPlaying)
			{
				CurrentTime = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
				if (firstTime)
				{
					animStartTime = CurrentTime;
					firstTime = false;
				}
				deltaTime = CurrentTime - animStartTime;
				currentPosition.x = mGameObject.transform.position.x - deltaPosition.x + deltaPositionPerMill.x * deltaTime;
				currentPosition.y = mGameObject.transform.position.y - deltaPosition.y + deltaPositionPerMill.y * deltaTime;
				currentPosition.z = mGameObject.transform.position.z - deltaPosition.z + deltaPositionPerMill.z * deltaTime;
				currentRotation.x = mGameObject.transform.rotation.x - deltaRotation.x + deltaRotationPerMill.x * deltaTime;
				currentRotation.y = mGameObject.transform.rotation.y - deltaRotation.y + deltaRotationPerMill.y * deltaTime;
				currentRotation.z = mGameObject.transform.rotation.z - deltaRotation.z + deltaRotationPerMill.z * deltaTime;
				currentRotation.w = mGameObject.transform.rotation.w - deltaRotation.w + deltaRotationPerMill.w * deltaTime;
				if (mTransform != null) {
						mTransform.rotation = currentRotation;
						mTransform.position = currentPosition;
						mCreateObjects.GetPlaneChild(mTransform.gameObject).localScale = mCreateObjects.GetPlaneChild(mGameObject).transform.localScale;
				}
			}
			else
			{
				firstTime = true;
			}
		}
}
