/*
 * Static bridge from raw touch reports to the registered ITouchManager. Init must supply the
 * manager first, because every update and frame call uses it. UpdateTouchEntry records each new
 * touch ID and raises a down, move or up event, and OnTouchEnterFrame advances the shared frame
 * counter that MouseInput reads when a press starts.
 */
using System;

using UnityEngine;

namespace RALNOLIO.Multitouch
{
		internal static class TouchEntry
		{
				internal static GameObject currentDisobj;
				private static Client.RawBlob[] rawTouchBlobs;

				private static ITouchManager m_touchEventManager;


				internal static void Init (ITouchManager touchEventManager)
				{
						m_touchEventManager = touchEventManager;
				}


				internal static void UpdateTouchEntry (int id, TouchAction action, int xx, int yy, int width, int height)
				{
						// Each ID is added once; later reports for the same ID skip the add.
						if (Blob.touchIDs.IndexOf (id) < 0) {
								//hit at the first time
								Blob.touchIDs.Add (id);
						}
						HandleTouchEvent (id, xx, yy, width, height, action);
				}

				internal static void OnResolutionUpdate (int x, int y)
				{
						m_touchEventManager.ResolutionX = x;
						m_touchEventManager.ResolutionY = y;
				}

				internal static void OnDeviceInfoUpdate (int width, int height)
				{
						m_touchEventManager.PhysicalScreenWidth = width;
						m_touchEventManager.PhysicalScreenHeight = height;
				}


				/// <summary>
				/// Starts at 0 and grows by one on each OnTouchEnterFrame.
				/// </summary>
				internal static long CurrFrameID = 0;

				internal static void OnTouchEnterFrame ()
				{
						TouchManager [] toucheventmanagers = MultiTouch.objTouchManagerDict.Values as TouchManager [];

						if (toucheventmanagers != null) {
								for (int i = 0; i < toucheventmanagers.Length; i++) {
										toucheventmanagers [i].Calculate ();
								}
						}

						// The counter is incremented after the per-manager Calculate calls and
						// before onTouchFrameEnd, so that callback already sees the next frame ID.
						CurrFrameID++;

						m_touchEventManager.onTouchFrameEnd ();
				}


				#region Events handler

				private static void HandleTouchEvent (int id, int xx, int yy, int width, int height, TouchAction action)
				{
						TouchEventArgs te = new TouchEventArgs (id, xx, yy, width, height);
						// Any other action value still creates the argument object but raises no
						// event.
						switch (action) {
								case TouchAction.TouchDown:
										m_touchEventManager.onTouchDown (te);
										break;
								case TouchAction.TouchMove:
										m_touchEventManager.onTouchMove (te);
										break;
								case TouchAction.TouchUp:
										m_touchEventManager.onTouchUp (te);
										break;
						}
				}
				#endregion



				#region  MatchGameObject
				private static GameObject MatchGameObject (GameObject g)
				{
						GameObject[] objs = MultiTouch.objTouchManagerDict.Keys as GameObject[];
						return objs [0];
				}


				#endregion
		}
}
