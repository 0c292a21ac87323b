using UnityEngine;

/// <summary>
/// Moves an object along a cubic Bezier curve (start, two control points, end) over a number of
/// frames, from Start on.
/// </summary>
public class BezierStoryBoard : PQBehaviour
{
    // Frames the whole way takes.
    public int frameNumber = 60;

    private GameObject movedObject;
    private Vector3[] points;
    private int frameCounter = 0;
    private bool isStarted = false;

    public BezierStoryBoard(GameObject mGameObject, Vector3[] bezierPoints)
    {
        movedObject = mGameObject;
        points = bezierPoints;
    }

    public void Start()
    {
        frameCounter = 0;
        isStarted = true;
        movedObject.transform.position = points[0];
    }

    public override void Update()
    {
        if (!isStarted)
        {
            return;
        }
        frameCounter++;
        float t = Mathf.Min(1f, frameCounter / (float)frameNumber);
        float u = 1f - t;
        movedObject.transform.position = u * u * u * points[0] + 3f * u * u * t * points[1]
            + 3f * u * t * t * points[2] + t * t * t * points[3];
        if (t >= 1f)
        {
            isStarted = false;
            Finish();
        }
    }
}
