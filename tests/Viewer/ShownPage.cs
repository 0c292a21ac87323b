using UnityEngine;
using WM_Input = WashingMachine.AntiTouchWM_Input;

// For the tests of a shown page: the viewer started on an entry with one of its pages jumped out, and the screen's
// own touches as fingers where the mouse's one point will not do (two fingers, a pen).
static class ShownPage
{
    // The fly-out camera shows the jumped-out page in the screen's middle.
    public static readonly Vector2 Middle = new Vector2(960, 540);

    // Starts the viewer on a new entry of that many pages, taps the named plane and runs until its page shows.
    public static void Show(ViewerFixture viewer, int pages, string plane)
    {
        viewer.Start("uid=" + viewer.AddEntry("talk", pages).BId);
        ViewerFixture.Tap(ViewerFixture.On(plane, "Main Camera"));
        if (!Host.RunUntil(() => CommonVariables.PPTStatus == showStatus.showingPlane, 120))
            throw new System.InvalidOperationException(plane + " did not show");
    }

    // The page on the named plane (a ring plane or a shown one), or 0 when there is no such plane.
    public static int PageOn(ViewerFixture viewer, string plane)
    {
        GameObject g = GameObject.Find(plane);
        return g == null ? 0 : ViewerFixture.PageOf(viewer.Create.GetPlaneChild(g).renderer.material.mainTexture);
    }

    public static bool Shows(string name)
    {
        return GameObject.Find(name).renderer.enabled;
    }

    // From now on the fingers are the screen's touches (AntiTouchWM_Input, read by NativeScreenGestures), for the
    // tests that need two fingers or a pen. The mouse's source is set aside: it would count no fingers and so end
    // a pinch.
    public static NativeScreenGestures ScreenTouches()
    {
        GameObject.Find("FingerGestures").SetActive(false);
        WM_Input.touches = new Touch[0];
        return new GameObject("Screen_Touches").AddComponent<NativeScreenGestures>();
    }

    // One frame with fingers 0, 1, ... at the points; no points lifts them all.
    public static void Touch(params Vector2[] points)
    {
        Touch[] touches = new Touch[points.Length];
        for (int i = 0; i < points.Length; i++)
            touches[i] = new Touch { fingerId = i, position = points[i], phase = TouchPhase.Moved };
        WM_Input.touches = touches;
        Host.Frame();
    }

    public static void Tap(Vector2 point)
    {
        Touch(point);
        Touch();
    }

    // One finger from one point to the other in steps, a frame each, then lifted.
    public static void Drag(Vector2 from, Vector2 to, int steps)
    {
        for (int i = 0; i <= steps; i++)
            Touch(from + (to - from) * (i / (float)steps));
        Touch();
    }

    // Two fingers on a level about the point, spread apart from the first distance through the others, then lifted.
    // A pinch begins at the first change of distance: the scale follows the last distance over the second.
    public static void Pinch(Vector2 at, params float[] distances)
    {
        foreach (float d in distances)
            Touch(at - new Vector2(d / 2, 0), at + new Vector2(d / 2, 0));
        Touch();
    }
}
