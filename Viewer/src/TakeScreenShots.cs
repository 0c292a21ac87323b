/*
 * Saves a PNG screenshot of only the screen region covered by the animated plane, with three named
 * scene objects hidden during the capture. Setting WipeOffGUI starts a chain across successive
 * LateUpdate calls. The first deactivates the objects and arms the shot. The next starts the
 * capture coroutine and arms restoration. The one after that reactivates the objects. The capture
 * rectangle comes from four bisection searches that run from the screen centre toward each edge.
 */
using UnityEngine;
using System.Collections;
using System.IO;
public class TakeScreenShots : MonoBehaviour {
    private ShowingPlaneTouch mShowTouch;
	private bool takeHiResShot = false;
    private bool wipeOffGUI = false;
    private bool getOutGUI = false;
    public bool WipeOffGUI
    {
        get { return wipeOffGUI; }
        set { wipeOffGUI = value; }
    }
    private void Start()
    {
        mShowTouch = transform.GetComponent<ShowingPlaneTouch>();
        mPaint = GameObject.Find("Paint_Menu");
        mLayer003 = GameObject.Find("Layer003");
        mPlane004 = GameObject.Find("Plane004");
    }
	public static string ScreenShotName()
    {
        var folder = string.Format("{0}/{1}", System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), "Magic 3D PPT screen shot");
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);
        // The name is precise only to the second, so two shots taken within the same second write
        // to the same file.
        return string.Format("{0}/screen_{1}.png", folder, System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"));
    }

    GameObject mPaint;
    GameObject mLayer003;
    GameObject mPlane004;

	void LateUpdate () {
        // Restoration is checked before the shot flag, so the objects reappear one frame after the
        // coroutine was started.
        if (getOutGUI)
        {
            getOutGUI = false;
            mPaint.SetActive(true);
            mPlane004.SetActive(true);
            mLayer003.SetActive(true);
        }
		if (takeHiResShot)
		{
			takeHiResShot = false;
            StartCoroutine(takeScreenShots());
            // The coroutine reads pixels at the end of the frame it was started in, so the objects
            // stay hidden until the next LateUpdate.
            getOutGUI = true; //to wait the entity written file
		}
        if (wipeOffGUI)
        {
            wipeOffGUI = false;
            // The objects are looked up again each time, so they are found by name while still
            // active.
            mPaint = GameObject.Find("Paint_Menu");
            mLayer003 = GameObject.Find("Layer003");
            mPlane004 = GameObject.Find("Plane004");
            mPaint.SetActive(false);
            mPlane004.SetActive(false);
            mLayer003.SetActive(false);
            takeHiResShot = true;
        }
	}

    private IEnumerator takeScreenShots()
    {
        // Waits until rendering for this frame has finished before reading the screen.
        yield return new WaitForEndOfFrame();
        // For example, a left edge of 100.5 and a right edge of 900.2 give a width of 799.
        int width = Mathf.FloorToInt(getBoundary("right") - getBoundary("left"));
        int height = Mathf.FloorToInt(getBoundary("top") - getBoundary("bottom"));
 
        Texture2D t = new Texture2D(width, height);
        // The rectangle starts at the bottom-left screen origin; each getBoundary call repeats its
        // own bisection search.
        t.ReadPixels(new Rect(getBoundary("left"), getBoundary("bottom"), width, height), 0, 0, false);
        t.Apply();
        byte[] bytes = t.EncodeToPNG();
        string filename = ScreenShotName();
        File.WriteAllBytes(filename, bytes);
        Destroy(t);
    }

    /// <summary>
    /// Finds where the plane ends along a ray from the screen centre to the named edge by bisecting
    /// between a point known to hit the plane and one known to miss it.
    /// </summary>
    private float getBoundary(string boundary)
    {
        Vector2 insidePoint = new Vector2(Screen.width / 2, Screen.height / 2);
        Vector2 outsidePoint = new Vector2();
        Vector2 mid = new Vector2();
        if (boundary == "bottom")
        {
            outsidePoint = new Vector2(Screen.width / 2, 0);
        }
        else if (boundary == "top")
        {
            outsidePoint = new Vector2(Screen.width / 2, Screen.height);
        }
        else if (boundary == "left")
        {
            outsidePoint = new Vector2(0, Screen.height / 2);
        }
        else if (boundary == "right")
        {
            outsidePoint = new Vector2(Screen.width, Screen.height / 2);
        }
        // If the screen edge itself still hits the plane, that edge is the boundary and no search
        // is needed.
        if (PQUtility.IsHitedPlane(outsidePoint, mShowTouch.AnimGameObject, "Main Camera_for_Flyout plane", "Plane_Anim"))
        {
            if (boundary == "bottom" || boundary == "top")
                return outsidePoint.y;
            else if (boundary == "left" || boundary == "right")
                return outsidePoint.x;
        }
        mid = (insidePoint + outsidePoint) / 2;
        // Each pass halves the gap until it is 4 pixels or less; from a centre x of 960 toward 0,
        // eight halvings leave 3.75.
        while ((insidePoint - outsidePoint).magnitude > 4)
        {
            if (PQUtility.IsHitedPlane(mid, mShowTouch.AnimGameObject, "Main Camera_for_Flyout plane", "Plane_Anim"))
            {
                insidePoint = mid;
            }
            else
            {
                outsidePoint = mid;
            }
            mid = (insidePoint + outsidePoint) / 2;
        }
        if (boundary == "bottom" || boundary == "top")
            return mid.y;
        else if (boundary == "left" || boundary == "right")
            return mid.x;

        // Reached only for a name other than the four sides.
        return 0;
    }
}
