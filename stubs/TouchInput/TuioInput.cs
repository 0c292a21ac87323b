// Stand-in for TouchScript's TUIO input source, as the viewer's TUIOScreenGestures reads it: a device whose
// current touches the host or a test sets, one array per frame.
using UnityEngine;

namespace TouchScript.InputSources
{
    public static class TuioInput
    {
        public static Touch[] touches = new Touch[0];

        public static int touchCount { get { return touches.Length; } }
    }
}
