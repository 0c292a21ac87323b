// Stand-in for the FingerGestures plug-in, written from its callers: the base class that MouseGestures,
// NativeScreenGestures and TUIOScreenGestures extend. Each frame it asks every finger's phase and position
// from the subclass and raises the static gesture events: tap (with tap count), long press, drag begin/move/end,
// move, swipe (direction and velocity in pixels a second), and for two fingers pinch begin/move/end and tap.
using System.Collections.Generic;
using UnityEngine;

public abstract class FingerGestures : MonoBehaviour
{
    public enum FingerPhase { None, Began, Moved, Stationary, Ended }

    public enum SwipeDirection { Right, Left, Up, Down }

    public class Finger
    {
        internal float downTime, lastTapTime;
        internal int tapCount;
        internal bool moving, dragging, longPressed;

        public Finger(int index) { Index = index; }

        public int Index { get; private set; }
        public bool IsDown { get; internal set; }
        public Vector2 Position { get; internal set; }
        public Vector2 StartPosition { get; internal set; }
        public Vector2 PreviousPosition { get; internal set; }
    }

    public delegate void FingerEventHandler(int fingerIndex, Vector2 fingerPos);
    public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos, int tapCount);
    public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
    public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
    public delegate void FingerSwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);
    public delegate void PinchEventHandler(Vector2 fingerPos1, Vector2 fingerPos2);
    public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);
    public delegate void TwoFingerTapEventHandler(Vector2 fingerPos, int tapCount);

    public static event FingerTapEventHandler OnFingerTap;
    public static event FingerEventHandler OnFingerLongPress;
    public static event FingerDragBeginEventHandler OnFingerDragBegin;
    public static event FingerDragMoveEventHandler OnFingerDragMove;
    public static event FingerEventHandler OnFingerDragEnd;
    public static event FingerEventHandler OnFingerMoveBegin;
    public static event FingerEventHandler OnFingerMove;
    public static event FingerEventHandler OnFingerMoveEnd;
    public static event FingerSwipeEventHandler OnFingerSwipe;
    public static event PinchEventHandler OnPinchBegin;
    public static event PinchMoveEventHandler OnPinchMove;
    public static event PinchEventHandler OnPinchEnd;
    public static event TwoFingerTapEventHandler OnTwoFingerTap;

    // Pixels a finger moves before it drags; seconds held still for a long press; seconds between taps
    // that count as one series; a swipe is a stroke of at least swipeMinDistance within swipeMaxDuration.
    public float moveThreshold = 5f;
    public float longPressDuration = 1f;
    public float tapInterval = 0.3f;
    public float swipeMinDistance = 50f;
    public float swipeMaxDuration = 0.5f;
    public float pinchThreshold = 5f;

    static readonly List<Finger> touches = new List<Finger>();
    Finger[] fingers;
    bool twoDown, pinching, twoMoved;
    float twoStart, pinchDistance;
    Vector2 pinch1, pinch2;

    public static FingerGestures Instance { get; private set; }

    // The fingers touching now.
    public static IList<Finger> Touches { get { return touches.AsReadOnly(); } }

    public abstract int MaxFingers { get; }

    public virtual int GetDownIndex(int fingerIndex) { return fingerIndex; }
    public virtual void UpdateFilteredFingerIndex(HashSet<int> filteredFingerIndexes) { }
    public virtual void UpdateReadyFingerIndex(HashSet<int> readyFingerIndexes) { }
    public virtual void UpdatePenIndex(HashSet<int> penFingerIndexes) { }
    public virtual void UpdateRemovedPens() { }
    public virtual bool IsPen(int fingerIndex) { return false; }
    public virtual bool IsPenExist() { return false; }
    public virtual Queue<Vector2> GetHistoryPath(int fingerIndex) { return new Queue<Vector2>(); }

    protected abstract FingerPhase GetPhase(Finger finger);
    protected abstract Vector2 GetPosition(Finger finger);

    void Awake()
    {
        Instance = this;
    }

    protected virtual void Start()
    {
        fingers = new Finger[MaxFingers];
        for (int i = 0; i < fingers.Length; i++) fingers[i] = new Finger(i);
    }

    protected virtual void Update()
    {
        if (fingers == null) return;
        foreach (Finger f in fingers) UpdateFinger(f);
        touches.Clear();
        foreach (Finger f in fingers) if (f.IsDown) touches.Add(f);
        UpdateTwoFingers();
        UpdateRemovedPens();
    }

    void UpdateFinger(Finger f)
    {
        FingerPhase phase = GetPhase(f);
        if (phase == FingerPhase.Began || ((phase == FingerPhase.Moved || phase == FingerPhase.Stationary) && !f.IsDown))
        {
            Vector2 p = GetPosition(f);
            f.IsDown = true;
            f.StartPosition = f.Position = f.PreviousPosition = p;
            f.downTime = Time.time;
            f.moving = f.dragging = f.longPressed = false;
        }
        else if (phase == FingerPhase.Moved || phase == FingerPhase.Stationary)
        {
            Vector2 p = GetPosition(f);
            f.PreviousPosition = f.Position;
            f.Position = p;
            Vector2 delta = p - f.PreviousPosition;
            if (delta != Vector2.zero)
            {
                if (!f.moving) { f.moving = true; Raise(OnFingerMoveBegin, f.Index, p); }
                Raise(OnFingerMove, f.Index, p);
            }
            if (!f.dragging && (p - f.StartPosition).magnitude > moveThreshold)
            {
                f.dragging = true;
                if (OnFingerDragBegin != null) OnFingerDragBegin(f.Index, p, f.StartPosition);
            }
            else if (f.dragging && delta != Vector2.zero && OnFingerDragMove != null)
                OnFingerDragMove(f.Index, p, delta);
            if (!f.dragging && !f.longPressed && Time.time - f.downTime >= longPressDuration)
            {
                f.longPressed = true;
                Raise(OnFingerLongPress, f.Index, p);
            }
        }
        else if (f.IsDown)
        {
            // Ended, or gone without an end (None): the finger lifts where it was last seen.
            if (phase == FingerPhase.Ended)
            {
                f.PreviousPosition = f.Position;
                f.Position = GetPosition(f);
            }
            f.IsDown = false;
            Vector2 p = f.Position, stroke = p - f.StartPosition;
            float duration = Time.time - f.downTime;
            if (f.moving) Raise(OnFingerMoveEnd, f.Index, p);
            if (f.dragging) Raise(OnFingerDragEnd, f.Index, p);
            if (stroke.magnitude >= swipeMinDistance && duration <= swipeMaxDuration)
            {
                SwipeDirection direction = Mathf.Abs(stroke.x) >= Mathf.Abs(stroke.y)
                    ? (stroke.x > 0 ? SwipeDirection.Right : SwipeDirection.Left)
                    : (stroke.y > 0 ? SwipeDirection.Up : SwipeDirection.Down);
                if (OnFingerSwipe != null) OnFingerSwipe(f.Index, f.StartPosition, direction, stroke.magnitude / Mathf.Max(duration, Time.deltaTime));
            }
            else if (!f.dragging && !f.longPressed)
            {
                f.tapCount = Time.time - f.lastTapTime <= tapInterval ? f.tapCount + 1 : 1;
                f.lastTapTime = Time.time;
                if (OnFingerTap != null) OnFingerTap(f.Index, p, f.tapCount);
            }
        }
    }

    // The first two fingers down: a change of their distance past the threshold pinches, a quick
    // touch of both that does not drag is a two-finger tap.
    void UpdateTwoFingers()
    {
        if (touches.Count == 2)
        {
            pinch1 = touches[0].Position;
            pinch2 = touches[1].Position;
            float distance = Vector2.Distance(pinch1, pinch2);
            if (!twoDown)
            {
                twoDown = true;
                pinching = twoMoved = false;
                twoStart = Time.time;
                pinchDistance = distance;
            }
            else if (!pinching && Mathf.Abs(distance - pinchDistance) > pinchThreshold)
            {
                pinching = true;
                pinchDistance = distance;
                if (OnPinchBegin != null) OnPinchBegin(pinch1, pinch2);
            }
            else if (pinching && distance != pinchDistance)
            {
                float delta = distance - pinchDistance;
                pinchDistance = distance;
                if (OnPinchMove != null) OnPinchMove(pinch1, pinch2, delta);
            }
            twoMoved |= touches[0].dragging || touches[1].dragging;
        }
        else if (twoDown)
        {
            twoDown = false;
            if (pinching)
            {
                pinching = false;
                if (OnPinchEnd != null) OnPinchEnd(pinch1, pinch2);
            }
            else if (!twoMoved && Time.time - twoStart < longPressDuration && OnTwoFingerTap != null)
                OnTwoFingerTap((pinch1 + pinch2) / 2f, 1);
        }
    }

    static void Raise(FingerEventHandler handler, int fingerIndex, Vector2 position)
    {
        if (handler != null) handler(fingerIndex, position);
    }
}
