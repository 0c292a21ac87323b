/*
 * Classifies raw multitouch contacts as pens, fingers or large held blobs, and turns a steady
 * large blob into a crystal hold that drives the presentation's state changes. The ITouchManager
 * callbacks keep per-touch bookkeeping in dictionaries and sets keyed by touch id. They push the
 * current ready, pen and filtered index sets to FingerGestures.Instance and enqueue hold begin and
 * end records under eventLock. Update drains that queue, switches between slide and model states,
 * plays the circle menu backwards when a crystal is lifted, and polls the native helper for each
 * held crystal's id. Resolution and physical screen size must be set before any blob is sized.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using RALNOLIO.Multitouch;
using System.Collections;
using System.Collections.Generic;

public class DealWithBigPoint : MonoBehaviour, ITouchManager
{

	/// <summary>
	/// One queued hold record: whether a crystal hold began or ended, the touch event that caused
	/// it, and its size level from GetCrystalBlobLevelByArea.
	/// </summary>
	struct CrystalTouch
	{
		public CrystalHoldEventType m_event;
		public TouchEventArgs m_touch;
		public int m_level;
	}

	// for calibration dll
	[DllImport("CrystalHelper.dll", EntryPoint = "Init", CallingConvention = CallingConvention.Cdecl)]
	private static extern bool InitCrystalHelper();
	[DllImport("CrystalHelper.dll", EntryPoint = "GetCrystal", CallingConvention = CallingConvention.Cdecl)]
	private static extern int getCrystal();
	[DllImport("CrystalHelper.dll", EntryPoint = "CloseCrystal", CallingConvention = CallingConvention.Cdecl)]
	private static extern int closeCrystal(int id);
	[DllImport("CrystalHelper.dll", EntryPoint = "Close", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ClosePort();

	private object eventLock = new object();
	/// <summary>
	/// Hold records written by OnLargeBlobHoldBegin and OnLargeBlobHoldEnd and drained by Update;
	/// every access takes eventLock.
	/// </summary>
	private ArrayList eventQueue = new ArrayList();

	private CrystalTouch lastTouch;
	/// <summary>
	/// Crystal holds that have begun and not yet ended, in begin order; Update appends and removes
	/// entries, and CanWipeOffMenu scans it from the newest end.
	/// </summary>
	private List<CrystalTouch> touchIDAndLevel = new List<CrystalTouch>();

	/// <summary>
	/// Physical size thresholds per level, largest first: a blob reaching 28 on both sides is level
	/// 0, and anything else is level 1.
	/// </summary>
	private float[] LARGE_BLOB_LEVEL_WIDTH = {28, 20};
	private const int LARGE_BLOB_WIDTH  = 20;
	private const int LARGE_BLOB_HEIGHT = 20;
	/// <summary>
	/// A blob counts as large only if it exceeds LARGE_BLOB_WIDTH by LARGE_BLOB_HEIGHT within this
	/// many milliseconds of its down time.
	/// </summary>
	private const long LARGE_BLOB_DOWN_INTERVAL = 1000; // 1000ms, 1s
	/// <summary>
	/// Milliseconds a large blob must stay active before IsHoldLargeBlob may report it as held.
	/// </summary>
	private const long LARGE_BLOB_HOLD_INTERVAL = 1000; // 1000ms, 1s
	/// <summary>
	/// Minimum milliseconds between getCrystal queries for one touch that has no crystal id yet.
	/// </summary>
	private const long CRYSTAL_QUERYID_INTERVAL = 500;
	/// <summary>
	/// These three are defaults only; Start overwrites them from CommonVariables.
	/// </summary>
	private double MAX_PEN_BLOB_WIDTH = 5;
	private double MIN_FINGER_BLOB_HEIGHT = 3;
	private int MAX_WAIT_TIME_FOR_PEN_DOWN = 45;

	/// <summary>
	/// Per-touch state keyed by touch id, filled in onTouchDown or when a blob first proves large,
	/// and cleared in onTouchUp.
	/// </summary>
	private Dictionary<int, long> m_blobDownTime = new Dictionary<int, long>();
	private Dictionary<int, TouchEventArgs> m_blobDownPos = new Dictionary<int, TouchEventArgs>();
	private Dictionary<int, long> m_largeBlobActiveTime = new Dictionary<int, long>();
	private Dictionary<int, TouchEventArgs> m_largeBlobLastPos = new Dictionary<int, TouchEventArgs>();

	/// <summary>
	/// Touch ids already confirmed as held, so IsHoldLargeBlob skips the time and distance checks
	/// for them afterwards.
	/// </summary>
	private HashSet<int> m_holdLargeBlob = new HashSet<int>();
	/// <summary>
	/// Level of each touch whose hold has begun; presence here marks a touch as a crystal for
	/// onTouchMove, onTouchUp and the filtered index set.
	/// </summary>
	private Dictionary<int, int> m_crystalBlobLevels = new Dictionary<int, int>();
	/// <summary>
	/// Active touch ids in down order; a touch's position in this list is the finger index sent to
	/// FingerGestures.Instance.
	/// </summary>
	private List<int> m_touchIDs = new List<int>();
	private HashSet<int> m_readyBlobIDs = new HashSet<int>();
	private HashSet<int> m_penIDs = new HashSet<int>();

	/// <summary>
	/// Native crystal id per touch, obtained by Update's polling and released with closeCrystal on
	/// touch up.
	/// </summary>
	private Dictionary<int, int> m_crystalID = new Dictionary<int, int>();
	private Dictionary<int, long> m_lastQueryTime = new Dictionary<int, long>();

	private SmartCrystalControl mCrystalControl;
	/// <summary>
	/// Pixel blob sizes are scaled by physical size over resolution before they are compared with
	/// the thresholds above.
	/// </summary>
	private float m_resolutionX;
	private float m_resolutionY;
	private float m_physicalScreenX;
	private float m_physicalScreenY;

	public float ResolutionX
	{
		get
		{
			return m_resolutionX;
		}
		set
		{
			m_resolutionX = value;
		}
	}

	public float ResolutionY
	{
		get
		{
			return m_resolutionY;
		}
		set
		{
			m_resolutionY = value;
		}
	}

	public float PhysicalScreenWidth
	{
		get
		{
			return m_physicalScreenX;
		}
		set
		{
			m_physicalScreenX = value;
		}
	}

	public float PhysicalScreenHeight
	{
		get
		{
			return m_physicalScreenY;
		}
		set
		{
			m_physicalScreenY = value;
		}
	}

	// Use this for initialization
	void Start()
	{
		mCrystalControl = this.transform.GetComponent<SmartCrystalControl>();

		///导入配置文件参数
		MAX_WAIT_TIME_FOR_PEN_DOWN = CommonVariables.penWaitTime;
		MAX_PEN_BLOB_WIDTH = CommonVariables.penMaxWidth;
		MIN_FINGER_BLOB_HEIGHT = CommonVariables.fingerMinHeight;

		///clear move threshold for capturing trajectory
		TouchOptions.MoveDistThreshold = 0;

		///init PQ lib
		MultiTouch.Init(this);

		///init drag2's smart crystal
		bool ret = InitCrystalHelper();
		// The result of the native init is only logged, and Start continues either way.
		Debug.Log("init crystal:" + ret.ToString());
	}

	void OnApplicationQuit()
	{
		ClosePort();
	}

	// Update is called once per frame
	void Update()
	{
		// While this flag is false nothing is drained, so queued hold records wait until it turns
		// true again.
		if(CommonVariables.isDealWithBigPointUpdate)
		{
			ArrayList events;
			lock(eventLock)
			{
				// Copying and clearing under the lock lets the handlers below run without holding
				// eventLock.
				events = new ArrayList(eventQueue);
				eventQueue.Clear();
			}

			foreach(CrystalTouch ct in events)
			{
				if(ct.m_event == CrystalHoldEventType.CRYSTAL_HOLD_BEGIN)
				{
					touchIDAndLevel.Add(ct);
					lastTouch = ct;
					/// the crystal's point, y from the bottom as FingerGestures counts it
					CommonVariables.bigPointPosition = new Vector2((float)ct.m_touch.X, Screen.height - (float)ct.m_touch.Y);

					/// level 0 brings the slides, level 1 the models
					if(CommonVariables.PPTStatus == showStatus.emptyState)
					{
						if(ct.m_level == 0)
						{
							mCrystalControl.EmptyToPPTState(1);
						}
						else
						{
							mCrystalControl.EmptyToModelState(1);
						}
					}
					else if(CommonVariables.PPTStatus == showStatus.modelState)
					{
						if(ct.m_level == 0)
						{
							mCrystalControl.ModelToPPTState(1);
						}
						else
						{
							mCrystalControl.ModelToModelState();
						}
					}
					else if(ct.m_level == 0)
					{
						mCrystalControl.PPTToPPTState();
					}
					else
					{
						mCrystalControl.PPTToModelState(1);
					}
				}
				else
				{
					/// wipe the menu off
					if(CanWipeOffMenu(ct.m_touch.TouchID, ct.m_level))
					{
						CommonVariables.isSmartCrystalOn = false;
						AnimationState menuStart = GameObject.Find("Circle_Mesh").animation["Circle_Menu_Start"];
						// Starting at the clip's end with speed -1 plays Circle_Menu_Start
						// backwards, closing the menu.
						menuStart.time = menuStart.length;
						menuStart.speed = -1;
						GameObject.Find("Circle_Mesh").animation.Play("Circle_Menu_Start");
					}
					// The touch's begin record is removed whether or not the menu was closed.
					touchIDAndLevel.RemoveAll(t => t.m_touch.TouchID == ct.m_touch.TouchID);
				}
			}

			/// ask the crystals held without an id for it
			foreach(CrystalTouch ct in touchIDAndLevel)
			{
				int touchID = ct.m_touch.TouchID;
				long now = GetClock();
				// A touch is queried only while it has no crystal id, and then at most once per
				// CRYSTAL_QUERYID_INTERVAL: a query at 1000 ms is followed by the next at 1500 ms
				// or later.
				if(!m_crystalID.ContainsKey(touchID) && (!m_lastQueryTime.ContainsKey(touchID) || now - m_lastQueryTime[touchID] >= CRYSTAL_QUERYID_INTERVAL))
				{
					m_lastQueryTime[touchID] = now;
					int crystalID = getCrystal();
					// A negative result means no id yet, and the touch is retried on a later
					// frame.
					if(crystalID >= 0)
					{
						m_crystalID[touchID] = crystalID;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the newest held entry has the same X as the most recent begin record, and
	/// false when no hold is active; after the newest hold ends, an older entry's X is compared
	/// instead.
	/// </summary>
	public bool isSmartDelayOut()
	{
		if(touchIDAndLevel.Count == 0)
		{
			return false;
		}

		if(touchIDAndLevel[touchIDAndLevel.Count - 1].m_touch.X == lastTouch.m_touch.X)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Walks the held entries from newest to oldest and stops at the first with the same level. If
	/// that entry belongs to another touch, the menu stays; otherwise model state needs level 1 and
	/// any other state needs level 0. Example: with two level 0 crystals held outside model state,
	/// lifting the older one finds the newer first, so the result is false.
	/// </summary>
	private bool CanWipeOffMenu(int touchID, int level)
	{
		for(int i = touchIDAndLevel.Count - 1; i >= 0; --i)
		{
			if(touchIDAndLevel[i].m_level == level)
			{
				if(touchIDAndLevel[i].m_touch.TouchID == touchID)
				{
					if(CommonVariables.PPTStatus == showStatus.modelState)  //擦除所有
					{
						if(level == 1)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else  //擦痕量
					{
						if(level == 0)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				else
				{
					return false;
				}
			}
		}

		return false;
	}


	long GetClock()
	{
		// Milliseconds from DateTime.Now ticks, used only as the difference between two calls.
		return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; //to ms
	}

	float GetPhysicalWidth(TouchEventArgs touchEvent)
	{
		// Pixel width scaled to physical units: width 100 on a 1920-pixel screen 500 units wide
		// gives about 26.0.
		return touchEvent.Width * m_physicalScreenX / m_resolutionX;
	}

	float GetPhysicalHeight(TouchEventArgs touchEvent)
	{
		return touchEvent.Height * m_physicalScreenY / m_resolutionY;
	}

	/// 扩展，是否属于大家伙
	bool IsLargeBlob(TouchEventArgs touchEvent)
	{
		// Once recorded in m_largeBlobLastPos, a touch stays large until touch up, whatever its
		// later size.
		if(m_largeBlobLastPos.ContainsKey(touchEvent.TouchID))
		{
			return true;
		}

		// Unless all four dimensions are set, every blob is rejected as small.
		if(m_physicalScreenX == 0 || m_physicalScreenY == 0 || m_resolutionX == 0 || m_resolutionY == 0)
		{
			Debug.LogError("resolution and physical screen not prepared");
			return false;
		}

		float blobWidth  = GetPhysicalWidth(touchEvent);
		float blobHeight = GetPhysicalHeight(touchEvent);
		if(blobWidth > LARGE_BLOB_WIDTH && blobHeight > LARGE_BLOB_HEIGHT)
		{
			long now = GetClock();
			// The indexer needs the down time stored by onTouchDown, which is why that method
			// records it before calling here.
			long downInterval = now - m_blobDownTime[touchEvent.TouchID];

			// A contact that grows past the size only after a second never becomes large, for
			// example one down at 0 ms that reaches 30 by 30 at 1200 ms.
			if(downInterval < LARGE_BLOB_DOWN_INTERVAL)
			{
				// Add throws if the id is already present; the early return above prevents a
				// second add for one touch.
				m_largeBlobLastPos.Add(touchEvent.TouchID, touchEvent);
				m_largeBlobActiveTime.Add(touchEvent.TouchID, now);

				return true;
			}
		}

		return false;
	}

	bool IsHoldCrystalBlob(TouchEventArgs touchEvent)
	{
		// Always true, so holding rests on the time and distance tests in IsHoldLargeBlob.
		return true;
		
	}

	bool IsHoldLargeBlob(TouchEventArgs touchEvent)
	{
		if(!IsLargeBlob(touchEvent))
		{
			return false;
		}

		if(m_holdLargeBlob.Contains(touchEvent.TouchID))
		{
			return true;
		}

		long now = GetClock();
		// The hold timer starts when the blob became large, not at touch down.
		if(now - m_largeBlobActiveTime[touchEvent.TouchID] < LARGE_BLOB_HOLD_INTERVAL)
		{
			return false;
		}

		TouchEventArgs downPos = m_blobDownPos[touchEvent.TouchID];
		double xDistance = Math.Abs(touchEvent.X - downPos.X);
		double yDistance = Math.Abs(touchEvent.Y - downPos.Y);
		int maxWidth = Math.Max(downPos.Width, touchEvent.Width);
		int maxHeight = Math.Max(downPos.Height, touchEvent.Height);

		// Uses integer halving: with down X 100 and width 40, a move to X 125 is 25 away, above
		// 20, so the blob is not held yet; a later event back near 100 can still pass.
		if(xDistance > maxWidth / 2 || yDistance > maxHeight / 2)
		{
			return false;
		}

		if(!IsHoldCrystalBlob(touchEvent))
		{
			return false;
		}
		
		// Remembered so that later moves skip the checks even if the blob drifts.
		m_holdLargeBlob.Add(touchEvent.TouchID);

		return true;
	}

	/// 扩展，是否手指
	bool IsNotPen(TouchEventArgs touchEvent)
	{
		// Pen and ready decisions stick for the life of the touch.
		if(m_penIDs.Contains(touchEvent.TouchID))
		{
			return false;
		}

		if(m_readyBlobIDs.Contains(touchEvent.TouchID))
		{
			return true;
		}

		float blobWidth  = GetPhysicalWidth(touchEvent);
		float blobHeight = GetPhysicalHeight(touchEvent);

		//resolve horizaontal and vertical
		if(blobHeight > blobWidth)
		{
			float temp = blobWidth;
			blobWidth = blobHeight;
			blobHeight = temp;
		}

		// The longer side is compared with MAX_PEN_BLOB_WIDTH and the shorter with
		// MIN_FINGER_BLOB_HEIGHT, so orientation does not matter: with the defaults 5 and 3, a 4
		// by 6 blob is a finger and a 6 by 2 blob is not.
		return blobWidth > MAX_PEN_BLOB_WIDTH && blobHeight > MIN_FINGER_BLOB_HEIGHT;
	}

	int GetCrystalBlobLevel(TouchEventArgs touchEvent)
	{
		return GetCrystalBlobLevelByArea(touchEvent);
	}

	int GetCrystalBlobLevelByArea(TouchEventArgs touchEvent)
	{
		float blobWidth  = touchEvent.Width * m_physicalScreenX / m_resolutionX;
		float blobHeight = touchEvent.Height * m_physicalScreenY / m_resolutionY;

		// Returns the first level whose threshold both sides reach: 30 by 30 gives 0, 25 by 30
		// gives 1, and 15 by 15 reaches none and also gets the last level, 1.
		for(int i = 0; i < LARGE_BLOB_LEVEL_WIDTH.Length; ++i)
		{
			if(blobWidth >= LARGE_BLOB_LEVEL_WIDTH[i] && blobHeight >= LARGE_BLOB_LEVEL_WIDTH[i])
			{
				return i;
			}
		}

		return LARGE_BLOB_LEVEL_WIDTH.Length - 1;
	}

	enum CrystalHoldEventType
	{
		CRYSTAL_HOLD_BEGIN = 0,
		CRYSTAL_HOLD_END
	}

	/// 获得某小手指对应的大手指索引
	int GetFingerIndex(int touchID)
	{
		// Position in down order, or -1 if the id is not active.
		return m_touchIDs.IndexOf(touchID);
	}

	/// 从小手指集合得到大手指索引集合
	HashSet<int> GetFingerIndexes(HashSet<int> touchIDs)
	{
		HashSet<int> indexes = new HashSet<int>();
		foreach(int id in touchIDs)
		{
			indexes.Add(GetFingerIndex(id));
		}
		return indexes;
	}

	HashSet<int> GetFilteredIndexes()
	{
		// Rebuilt from scratch each time because the indexes shift whenever an earlier touch
		// lifts.
		HashSet<int> indexes = new HashSet<int>();
		foreach(int id in m_crystalBlobLevels.Keys)
		{
			indexes.Add(GetFingerIndex(id));
		}
		return indexes;
	}

	/// 将新手指加入ready集合，并通知PointsManager更新ready索引
	void AddOrUpdateReadyBlob(int touchID)
	{
		// Only a newly ready id triggers a resend of the whole ready index set.
		if(!m_readyBlobIDs.Contains(touchID))
		{
			m_readyBlobIDs.Add(touchID);
			FingerGestures.Instance.UpdateReadyFingerIndex(GetFingerIndexes(m_readyBlobIDs));
		}
	}

	/// 将新手指加入pen集合，并通知PointsManager更新pen索引
	void AddOrUpdatePenBlob(int touchID)
	{
		// Pens follow the same rule: only a new id resends the whole pen index set.
		if(!m_penIDs.Contains(touchID))
		{
			m_penIDs.Add(touchID);
			FingerGestures.Instance.UpdatePenIndex(GetFingerIndexes(m_penIDs));
		}
	}

	
	/// ITouchManager
	/// 
	public void onTouchDown(TouchEventArgs e)
	{
		int touchID = e.TouchID;

		/// 添加到手指集合
		m_touchIDs.Add(touchID);
		
		/// 记录down时间
		long downTime = GetClock();
		// Dictionary.Add throws on a repeated id, so onTouchUp must have cleared a touch id before
		// it comes down again; the down time is stored before IsLargeBlob, which reads it.
		m_blobDownTime.Add(touchID, downTime);

		/// 记录down位置
		m_blobDownPos.Add(touchID, e);

		/// 默认是否认为ready
		bool ready = (MAX_WAIT_TIME_FOR_PEN_DOWN <= 0);
		
		/// 先看看大家伙了
		if(IsLargeBlob(e))
		{
			ready = true;
		}
		
		/// 开启区分划痕
		else if(MAX_WAIT_TIME_FOR_PEN_DOWN > 0 && IsNotPen(e))
		{
			ready = true;
		}

		/// 认为ready
		if(ready)
		{
			AddOrUpdateReadyBlob(e.TouchID);
		}
	}

	public void onTouchFrameEnd()
	{
		
	}

	public void onTouchMove(TouchEventArgs e)
	{
		/// 默认是否认为ready
		bool ready = (MAX_WAIT_TIME_FOR_PEN_DOWN <= 0);

		/// 先看看大家伙
		if(IsHoldLargeBlob(e))
		{
			/// 大家伙的处理
			if(!m_crystalBlobLevels.ContainsKey(e.TouchID))
			{
				// The begin is raised only once per touch, because OnLargeBlobHoldBegin adds the
				// id to m_crystalBlobLevels.
				OnLargeBlobHoldBegin(e);
			}

			ready = true;
		}
		
		/// 再看是不是笔
		else if(IsNotPen(e))
		{
			ready = true;
		}

		/// 最后是手指
		else
		{
			/// 滞后检测笔
			long now = GetClock();
			long blobDownTime = m_blobDownTime[e.TouchID];

			// Late pen detection: a contact still too small for a finger after
			// MAX_WAIT_TIME_FOR_PEN_DOWN ms, for example 45, is marked as a pen and also made
			// ready.
			if(now - blobDownTime >= MAX_WAIT_TIME_FOR_PEN_DOWN)
			{
				ready = true;
				AddOrUpdatePenBlob(e.TouchID);
			}
		}

		/// 认为ready
		if(ready)
		{
			AddOrUpdateReadyBlob(e.TouchID);
		}
	}

	public void onTouchUp(TouchEventArgs e)
	{
		int touchID = e.TouchID;
		
		/// 删除手指集合
		m_touchIDs.Remove(touchID);

		/// 如果是大手指
		if(m_crystalBlobLevels.ContainsKey(e.TouchID))
		{
			OnLargeBlobHoldEnd(e);
		}

		/// 最后是手指
		else
		{
			// For a non-crystal touch the filtered set is still resent, because removing this id
			// from m_touchIDs shifted the indexes of any crystals that came down later.
			FingerGestures.Instance.UpdateFilteredFingerIndex(GetFilteredIndexes());
		}

		/// 清理临时变量
		m_blobDownTime.Remove(touchID);
		// Clearing every per-touch entry lets the same id come down again without Add throwing.
		m_blobDownPos.Remove(touchID);
		m_largeBlobActiveTime.Remove(touchID);
		m_holdLargeBlob.Remove(touchID);
		m_largeBlobLastPos.Remove(touchID);
		m_lastQueryTime.Remove(touchID);

		/// 关闭智能晶体管
		if(m_crystalID.ContainsKey(touchID))
		{
			// Releases the native crystal id so that a later hold can obtain one.
			closeCrystal(m_crystalID[touchID]);
			Debug.Log("close crystal:" + m_crystalID[touchID].ToString() + "tid:" + touchID.ToString());
			m_crystalID.Remove(touchID);
		}
		
		/// 删除ready集合和pen集合
		m_readyBlobIDs.Remove(touchID);
		m_penIDs.Remove(touchID);
		// The later touches' indexes have shifted, so both sets are resent.
		FingerGestures.Instance.UpdateReadyFingerIndex(GetFingerIndexes(m_readyBlobIDs));
		FingerGestures.Instance.UpdatePenIndex(GetFingerIndexes(m_penIDs));
	}

	/// 对大手指callback的处理
	public void OnLargeBlobHoldBegin(TouchEventArgs e)
	{
		/// 按大小划分手指
		int level = GetCrystalBlobLevel(e);
		Debug.Log("begin");
		// The record goes to Update under eventLock, and the level is kept in m_crystalBlobLevels
		// so the end record carries the same level even if the blob's size changes.
		lock(eventLock)
		{
			CrystalTouch ct;
			ct.m_event = CrystalHoldEventType.CRYSTAL_HOLD_BEGIN;
			ct.m_touch = e;
			ct.m_level = level;
			
			eventQueue.Add(ct);
		}
		
		// Adding the id marks the touch as begun; Add would throw on a second begin for the same
		// id.
		m_crystalBlobLevels.Add(e.TouchID, level);
		/// 将这个手指加入filtered集合，并通知FG更新filtered索引
		FingerGestures.Instance.UpdateFilteredFingerIndex(GetFilteredIndexes());
	}

	/// 对大手指callback的处理
	public void OnLargeBlobHoldEnd(TouchEventArgs e)
	{
		// Uses the level stored at begin rather than sizing the final touch event.
		int level = m_crystalBlobLevels[e.TouchID];
		
		Debug.Log("end");
		lock(eventLock)
		{
			CrystalTouch ct;
			ct.m_event = CrystalHoldEventType.CRYSTAL_HOLD_END;
			ct.m_touch = e;
			ct.m_level = level;
			
			eventQueue.Add(ct);
		}
		
		m_crystalBlobLevels.Remove(e.TouchID);
		/// 将这个手指加入filtered集合，并通知FG更新filtered索引
		FingerGestures.Instance.UpdateFilteredFingerIndex(GetFilteredIndexes());
	}
}
