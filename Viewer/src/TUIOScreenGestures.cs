/*
 * Touches from TuioInput become FingerGestures fingers, with finger slot i read as the i-th touch
 * this frame. Update refreshes the slot map before the base update. GetPhase reports phases only
 * for slots that are ready and not filtered, and it records a capped position history for every
 * live slot. Pen, ready and filtered sets come from the caller and are held by reference. Ending a
 * touch resets the slot and defers its pen removal to UpdateRemovedPens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TouchScript.InputSources;

public class TUIOScreenGestures : FingerGestures
{
    public int maxFingers = 5;
    /// <summary>
    /// Each entry is a fingerId for a present touch or -1 for an empty slot; the array is allocated
    /// in Start, so maxFingers must be set before then.
    /// </summary>
    int[] finger2touchMap;

    const int MAX_HISTORY_PATH_POINT_COUNT = 20;

    HashSet<int> m_filteredFingerIDs = new HashSet<int>();
    HashSet<int> m_readyFingerIDs = new HashSet<int>();
    HashSet<int> m_penFingerIDs = new HashSet<int>();
    HashSet<int> m_penFingerRemoveIDs = new HashSet<int>();
    HashSet<int> m_beganFingerIDs = new HashSet<int>();
    Dictionary<int, Queue<Vector2>> m_historyPath = new Dictionary<int, Queue<Vector2>>();

    public override int MaxFingers { get { return maxFingers; } }

    public override int GetDownIndex(int fingerIndex)
    {
        // An index outside 0..MaxFingers maps to the last slot. Otherwise it returns how many
        // lower indices are unfiltered: filtered {0, 2} with fingerIndex 4 leaves 1 and 3, giving
        // 2.
        if (fingerIndex < 0 || fingerIndex > MaxFingers)
            return (MaxFingers - 1);

        int activeCount = 0;
        for (int i = 0; i < fingerIndex; i++)
        {
            if (!m_filteredFingerIDs.Contains(i))
            {
                activeCount++;
            }
        }
        return activeCount;
    }

    public override void UpdateFilteredFingerIndex(HashSet<int> filteredFingerIndexes)
    {
        m_filteredFingerIDs = filteredFingerIndexes;
    }


    public override bool IsPen(int fingerIndex)
    {
        return m_penFingerIDs.Contains(fingerIndex);
    }

    ///ペンが登録されているかどうか
    ///max2以下ならペンのみ描画対象として登録を行う
    public override bool IsPenExist()
    {
        // The ready count minus the filtered count must be 0 or 1, so 2 ready and 1 filtered with
        // a pen registered returns true.
        return m_penFingerIDs.Count > 0 && (m_readyFingerIDs.Count - m_filteredFingerIDs.Count) < 2;
    }

    public override void UpdateReadyFingerIndex(HashSet<int> readyFingerIndexes)
    {
        // Held by reference, so ClearFinger removing an index also removes it from the caller's
        // set.
        m_readyFingerIDs = readyFingerIndexes;

    }

    public override void UpdatePenIndex(HashSet<int> penFingerIndexes)
    {
        m_penFingerIDs = penFingerIndexes;
    }

    public override void UpdateRemovedPens()
    {
        // ClearFinger only queues pen indices, and they leave the pen set when this is called.
        foreach(var penIndex in m_penFingerRemoveIDs)
        {
            m_penFingerIDs.Remove(penIndex);
        }
        m_penFingerRemoveIDs.Clear();
    }

    public override Queue<Vector2> GetHistoryPath(int fingerIndex)
    {
        if (m_historyPath.ContainsKey(fingerIndex))
            return m_historyPath[fingerIndex];

        // Missing fingers get a new, unstored empty queue.
        return new Queue<Vector2>();
    }

    protected override void Start()
    {
        finger2touchMap = new int[MaxFingers];

        base.Start();
    }

    protected override FingerPhase GetPhase(Finger finger)
    {
        if (HasValidTouch(finger))
        {
            Touch touch = GetTouch(finger);
            UpdateHistoryPath(finger.Index, touch.position);
            // History is recorded first, so filtered or not-ready touches still build a path. They
            // return None without being cleared, and once allowed, their first Moved or Stationary
            // frame is reported as Began.
            if (m_filteredFingerIDs.Contains(finger.Index) || !m_readyFingerIDs.Contains(finger.Index))
                return FingerPhase.None;

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    m_beganFingerIDs.Add(finger.Index);
                    return FingerPhase.Began;
                case TouchPhase.Moved:

                    // A Moved phase with no recorded Began is turned into Began once, so every
                    // finger starts with Began.
                    if (!m_beganFingerIDs.Contains(finger.Index))
                    {
                        m_beganFingerIDs.Add(finger.Index);
                        return FingerPhase.Began;
                    }

                    return FingerPhase.Moved;
                case TouchPhase.Stationary:
                    if (!m_beganFingerIDs.Contains(finger.Index))
                    {
                        m_beganFingerIDs.Add(finger.Index);
                        return FingerPhase.Began;
                    }

                    return FingerPhase.Stationary;

                case TouchPhase.Canceled:
                case TouchPhase.Ended:
                default:
                    // Canceled, Ended and any other phase reset the slot's ready state, began flag
                    // and history.
                    ClearFinger(finger.Index);
                    return FingerPhase.Ended;
            }
        }
        else
        {
            // A slot with no touch is cleared each frame, so a later touch in that slot starts
            // fresh.
            ClearFinger(finger.Index);
            return FingerPhase.None;
        }
    }

    protected override Vector2 GetPosition(Finger finger)
    {
        return GetTouch(finger).position;
    }

    void UpdateFingerTouchMap()
    {
        // reset
        for (int i = 0; i < finger2touchMap.Length; i++)
            finger2touchMap[i] = -1;

        for (int i = 0; i < TuioInput.touchCount && i < finger2touchMap.Length; i++)
        {
            int fingerId = TuioInput.touches[i].fingerId;
            finger2touchMap[i] = fingerId;
        }
    }

    bool HasValidTouch(FingerGestures.Finger finger)
    {
        return finger2touchMap[finger.Index] != -1;
    }

    Touch GetTouch(FingerGestures.Finger finger)
    {
        int touchIndex = finger.Index;
        // The finger index itself is the touch index; the map only tells whether that many touches
        // exist.
        return TuioInput.touches[touchIndex];

    }

    void ClearFinger(int fingerIndex)
    {
        m_readyFingerIDs.Remove(fingerIndex);
        m_penFingerRemoveIDs.Add(fingerIndex);
        m_beganFingerIDs.Remove(fingerIndex);
        m_historyPath.Remove(fingerIndex);

    }

    void UpdateHistoryPath(int fingerIndex, Vector2 pos)
    {
       
        if (!m_historyPath.ContainsKey(fingerIndex))
        {
            Queue<Vector2> queue = new Queue<Vector2>(MAX_HISTORY_PATH_POINT_COUNT);
            // The first position is queued here and again below, so a new path holds it twice.
            queue.Enqueue(pos);
            m_historyPath.Add(fingerIndex, queue);
        }

        // The oldest point is dropped once 20 are held, capping the queue at 20.
        if (m_historyPath[fingerIndex].Count >= MAX_HISTORY_PATH_POINT_COUNT)
        {
            m_historyPath[fingerIndex].Dequeue();
        }
        m_historyPath[fingerIndex].Enqueue(pos);
    }


    protected override void Update()
    {
        // Refreshing the map first lets queries made during base.Update see this frame's touches.
        UpdateFingerTouchMap();

        base.Update();
    }
}
