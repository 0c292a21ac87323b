/*
 * Draws the public points list each frame as a straight polyline on the LineRenderer of the same
 * object, with width and colour read from CommonVariables at Start, and shows the last rendered
 * points as wire spheres in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawLine : MonoBehaviour {

	public List<Vector3> points = new List<Vector3>();
	private Mode mode;
	
	private List<Vector3> gizmos;
	private LineRenderer lineRenderer;
 
	// Use this for initialization
	void Start () {
		lineRenderer=GetComponent<LineRenderer>();
		/// 修改笔画的宽度和颜色
		lineRenderer.SetWidth(CommonVariables.paintWidth, CommonVariables.paintWidth);
		lineRenderer.SetColors(CommonVariables.paintColor, CommonVariables.paintColor);
	}
	
	// Update is called once per frame
	void Update () {
		RenderLineSegments();
	}
	
	private void RenderLineSegments()
	{
		// Shares the points list itself, so the gizmos follow later changes to points.
		gizmos=points;
		SetLinePoints(points);
	}
 
	private void RenderBezier()
	{
	 
		BezierPath bPath=new BezierPath();
		bPath.SetControlPoints(points);
		List<Vector3> drawingPoints=bPath.GetDrawingPoints2();
		gizmos=drawingPoints;
		SetLinePoints(drawingPoints);
	 
	}
 
	private void BezierInterpolate()
	{
	 
		BezierPath bPath=new BezierPath();
		bPath.Interpolate(points,0.25f);
		List<Vector3> drawingPoints=bPath.GetDrawingPoints2();
		gizmos=bPath.GetControlPoints();
		SetLinePoints(drawingPoints);
	 
	}
 
	private void BezierReduce()
	{
		BezierPath bPath=new BezierPath();
		bPath.SamplePoints(points,10f,1000f,0.33f);
		List<Vector3> drawingPoints=bPath.GetDrawingPoints2();
		Debug.Log(gizmos.Count);
		gizmos=bPath.GetControlPoints();
		SetLinePoints(drawingPoints);
	 
	}
 
	private void SetLinePoints(List<Vector3> drawingPoints)
	{
	 
		// The vertex count is set before any position so that every index below is in range.
		lineRenderer.SetVertexCount(drawingPoints.Count);
		for(int i=0;i<drawingPoints.Count;i++)
		{
			lineRenderer.SetPosition(i,drawingPoints[i]);
		}
	
	}
	private enum Mode
	{
		Line,Bezier,BezierInterpolated,BezierReduced
	}
 
	public void OnDrawGizmos()
	{
		// Nothing is drawn until the first render sets gizmos.
		if(gizmos==null)
			return;
		for(int i=0;i<gizmos.Count;i++)
		{
			Gizmos.DrawWireSphere(gizmos[i],1f);
		}
	}
}
