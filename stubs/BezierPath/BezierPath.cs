// Stand-in for the BezierPath script, written from DrawLine's calls: a path of cubic Bezier curves (control
// points 0-3, 3-6, ...), made from given control points, from points to pass through, or from sampled points.
using System.Collections.Generic;
using UnityEngine;

public class BezierPath
{
    const int SegmentsPerCurve = 10;
    List<Vector3> controlPoints = new List<Vector3>();

    public void SetControlPoints(List<Vector3> newControlPoints)
    {
        controlPoints = new List<Vector3>(newControlPoints);
    }

    public List<Vector3> GetControlPoints()
    {
        return controlPoints;
    }

    // A curve through every point; scale sets how far the control points reach along the tangents.
    public void Interpolate(List<Vector3> segmentPoints, float scale)
    {
        controlPoints = new List<Vector3>();
        int n = segmentPoints.Count;
        if (n < 2)
        {
            controlPoints.AddRange(segmentPoints);
            return;
        }
        for (int i = 0; i < n - 1; i++)
        {
            Vector3 before = segmentPoints[i == 0 ? 0 : i - 1], p0 = segmentPoints[i];
            Vector3 p1 = segmentPoints[i + 1], after = segmentPoints[i + 2 < n ? i + 2 : n - 1];
            controlPoints.Add(p0);
            controlPoints.Add(p0 + (p1 - before) * scale);
            controlPoints.Add(p1 - (after - p0) * scale);
        }
        controlPoints.Add(segmentPoints[n - 1]);
    }

    // Drops points nearer than minSqrDistance to the last kept one, splits gaps wider than maxSqrDistance,
    // and interpolates the rest.
    public void SamplePoints(List<Vector3> sourcePoints, float minSqrDistance, float maxSqrDistance, float scale)
    {
        List<Vector3> kept = new List<Vector3>();
        foreach (Vector3 p in sourcePoints)
        {
            if (kept.Count == 0) { kept.Add(p); continue; }
            Vector3 last = kept[kept.Count - 1];
            float sqr = (p - last).sqrMagnitude;
            if (sqr < minSqrDistance) continue;
            int parts = 1;
            while (sqr / (parts * parts) > maxSqrDistance) parts++;
            for (int k = 1; k <= parts; k++) kept.Add(last + (p - last) * ((float)k / parts));
        }
        if (sourcePoints.Count > 1 && kept[kept.Count - 1] != sourcePoints[sourcePoints.Count - 1])
            kept.Add(sourcePoints[sourcePoints.Count - 1]);
        Interpolate(kept, scale);
    }

    // Points along every curve, SegmentsPerCurve to a curve, ending on the last control point.
    public List<Vector3> GetDrawingPoints2()
    {
        List<Vector3> drawingPoints = new List<Vector3>();
        for (int c = 0; c + 3 < controlPoints.Count; c += 3)
            for (int j = 0; j < SegmentsPerCurve; j++)
                drawingPoints.Add(Point(c, (float)j / SegmentsPerCurve));
        if (controlPoints.Count > 0) drawingPoints.Add(controlPoints[controlPoints.Count - 1]);
        return drawingPoints;
    }

    Vector3 Point(int c, float t)
    {
        float u = 1f - t;
        return u * u * u * controlPoints[c] + 3f * u * u * t * controlPoints[c + 1]
             + 3f * u * t * t * controlPoints[c + 2] + t * t * t * controlPoints[c + 3];
    }
}
