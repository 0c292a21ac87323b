using System;
using System.Collections.Generic;
using System.Reflection;
using TouchScript.InputSources;
using UnityEngine;
using WashingMachine;
using Xunit;

namespace Tests.Viewer
{
    // The viewer's three gesture sources, each alone on the FingerGestures object of an empty scene, turning their
    // input into FingerGestures' events, which the test hears.
    public class GestureSourceTests : IDisposable
    {
        readonly List<string> heard = new List<string>();

        public GestureSourceTests()
        {
            Host.Reset();
            // The events are static: those of earlier scenes go.
            foreach (FieldInfo field in typeof(FingerGestures).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    field.SetValue(null, null);
            FingerGestures.OnFingerTap += (i, p, n) => heard.Add("tap " + i + " " + p);
            FingerGestures.OnFingerDragBegin += (i, p, s) => heard.Add("drag " + i + " from " + s);
            FingerGestures.OnFingerDragEnd += (i, p) => heard.Add("drag end " + i + " " + p);
            FingerGestures.OnPinchBegin += (a, b) => heard.Add("pinch");
            FingerGestures.OnPinchMove += (a, b, d) => heard.Add("pinch " + d);
            FingerGestures.OnPinchEnd += (a, b) => heard.Add("pinch end");
            FingerGestures.OnTwoFingerTap += (p, n) => heard.Add("two-finger tap " + p);
        }

        public void Dispose()
        {
            Host.Reset();
            AntiTouchWM_Input.touches = new Touch[0];
            TuioInput.touches = new Touch[0];
        }

        static Touch T(int id, float x, float y, TouchPhase phase)
        {
            return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
        }

        // Each frame's touches, one array a frame, then none.
        static void Frames(Action<Touch[]> set, params Touch[][] frames)
        {
            foreach (Touch[] touches in frames)
            {
                set(touches);
                Host.Frame();
            }
            set(new Touch[0]);
            Host.Frame();
        }

        // Each button is a finger at the cursor: the left taps, the right drags (and ends where it is let go); two at
        // once tap with two fingers.
        [Fact]
        public void MouseButtonsAreFingers()
        {
            new GameObject("FingerGestures").AddComponent<MouseGestures>();
            Host.Frame();
            ViewerFixture.Tap(new Vector2(10, 20));
            Host.SetMouseButton(1, true);
            Host.Frame();
            Host.SetMousePosition(40, 20);
            Host.Frame();
            Host.SetMousePosition(50, 20);
            Host.SetMouseButton(1, false);
            Host.Frame();
            Host.SetMouseButton(0, true);
            Host.SetMouseButton(2, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            Host.SetMouseButton(2, false);
            Host.Frame();
            Assert.Equal(new[] { "tap 0 (10.0, 20.0)", "drag 1 from (10.0, 20.0)", "drag end 1 (50.0, 20.0)",
                "tap 0 (50.0, 20.0)", "tap 2 (50.0, 20.0)", "two-finger tap (50.0, 20.0)" }, heard);
        }

        // AntiTouchWM_Input's touches: the i-th touch is finger i, its path kept (the first point twice) until it
        // ends; a cancelled touch ends as one let go. Two touches moving apart pinch.
        [Fact]
        public void NativeTouchesTapDragAndPinch()
        {
            NativeScreenGestures source = new GameObject("FingerGestures").AddComponent<NativeScreenGestures>();
            Host.Frame();
            Action<Touch[]> set = t => AntiTouchWM_Input.touches = t;
            Frames(set, new[] { T(7, 100, 100, TouchPhase.Began) }, new[] { T(7, 100, 100, TouchPhase.Canceled) });
            set(new[] { T(3, 100, 100, TouchPhase.Moved) });
            Host.Frame();
            set(new[] { T(3, 130, 100, TouchPhase.Moved) });
            Host.Frame();
            Assert.Equal(new[] { new Vector2(100, 100), new Vector2(100, 100), new Vector2(130, 100) }, source.GetHistoryPath(0));
            Frames(set);
            Assert.Empty(source.GetHistoryPath(0));
            Assert.Equal(new[] { "tap 0 (100.0, 100.0)", "drag 0 from (100.0, 100.0)", "drag end 0 (130.0, 100.0)" }, heard);
            heard.Clear();

            Frames(set, new[] { T(1, 100, 100, TouchPhase.Began), T(2, 200, 100, TouchPhase.Began) },
                new[] { T(1, 90, 100, TouchPhase.Moved), T(2, 210, 100, TouchPhase.Moved) },
                new[] { T(1, 80, 100, TouchPhase.Moved), T(2, 220, 100, TouchPhase.Moved) });
            Assert.Equal(new[] { "drag 0 from (100.0, 100.0)", "drag 1 from (200.0, 100.0)", "pinch", "pinch 20",
                "drag end 0 (80.0, 100.0)", "drag end 1 (220.0, 100.0)", "pinch end" }, heard);
        }

        // TuioInput's touches count only once DealWithBigPoint has sent them as ready (UpdateReadyFingerIndex) and
        // not as filtered (UpdateFilteredFingerIndex), as it does for a crystal hold.
        [Fact]
        public void TuioTouchesCountOnlyReadyAndUnfiltered()
        {
            TUIOScreenGestures source = new GameObject("FingerGestures").AddComponent<TUIOScreenGestures>();
            Host.Frame();
            Action<Touch[]> set = t => TuioInput.touches = t;
            Frames(set, new[] { T(1, 100, 100, TouchPhase.Began) }, new[] { T(1, 100, 100, TouchPhase.Ended) });
            Assert.Empty(heard);

            source.UpdateReadyFingerIndex(new HashSet<int> { 0, 1 });
            source.UpdateFilteredFingerIndex(new HashSet<int> { 1 });
            Frames(set, new[] { T(1, 100, 100, TouchPhase.Began), T(2, 300, 300, TouchPhase.Began) },
                new[] { T(1, 100, 100, TouchPhase.Ended), T(2, 300, 300, TouchPhase.Ended) });
            Assert.Equal(new[] { "tap 0 (100.0, 100.0)" }, heard);
            // An ended finger is no longer ready.
            heard.Clear();
            Frames(set, new[] { T(1, 100, 100, TouchPhase.Began) }, new[] { T(1, 100, 100, TouchPhase.Ended) });
            Assert.Empty(heard);
        }
    }
}
