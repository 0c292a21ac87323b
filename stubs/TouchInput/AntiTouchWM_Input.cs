// Stand-in for WashingMachine's AntiTouchWM_Input (the screen's native touch input), as the viewer's
// NativeScreenGestures reads it: a device whose current touches the host or a test sets, one array per frame.
using UnityEngine;

namespace WashingMachine
{
    public static class AntiTouchWM_Input
    {
        public static Touch[] touches = new Touch[0];

        public static int touchCount { get { return touches.Length; } }
    }
}
