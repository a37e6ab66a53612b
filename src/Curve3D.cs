/*
 * Holds a copied list of 3D control points and evaluates a Catmull-Rom spline through them, with a
 * parameter from 0 to 1 spread evenly over the segments; a looped curve wraps its neighbour
 * indices so the last point joins the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Curve3D
	{
	private List<Vector3> points;
	private bool isLoop;
	
	public Curve3D(IEnumerable<Vector3> pts, bool loop = false)
		{
		points = new List<Vector3>(pts);
		isLoop = loop;
		}
		
	public Curve3D(Curve3D curve)
		: this(curve.points, curve.isLoop)
		{
		}

	/// <summary>
	/// Overwrites this curve's points in place, so it needs at least as many points as the source
	/// curve.
	/// </summary>
	public void CopyAndTransform(Curve3D curve, Matrix4x4 mat)
		{
		for (int i = 0; i < curve.points.Count; i++)
			{
			points[i] = mat.MultiplyPoint(curve.points[i]);
			}
		}
		
	// goes from 0..1 from the first control point
	public Vector3 pointAt(float tt)
		{
		tt = Mathf.Clamp(tt, 0, 1);
		
		int pointsCount = points.Count;
		
		if (!isLoop)
			{
			// Open curves have one segment fewer than points; loops add the closing segment.
			pointsCount--;
			}
			
		float t;
		int cIndex;
		if (tt == 1)
			{
			// A tt of exactly 1 would index past the last segment, so it ends that segment at t 1
			// instead.
			t = 1;
			cIndex = pointsCount - 1;
			}
		else
			{
			t = tt;
			// For example, five open points and tt 0.6 give t 2.4, segment 2 and local t 0.4,
			// using points 1 to 4.
			t *= pointsCount;
			cIndex = (int)t;
			t = t - cIndex;
			}
			
		int p0 = cIndex - 1;
		
		if (p0 < 0)
			{
			if (isLoop)
				{
				p0 = points.Count - 1;
				}
			else
				{
				p0 = 0;
				}
			}
		
		int p1 = cIndex;
		
		int p2 = cIndex+1;
		if (isLoop)
			{
			p2 = p2 % points.Count;
			}
			
		int p3 = cIndex + 2;
		if (p3 > points.Count - 1)
			{
			if (isLoop)
				{
				p3 = p3 % points.Count;
				}
			else
				{
				p3 = points.Count - 1;
				}
			}
		
		Vector3 P0 = points[p0];
		Vector3 P1 = points[p1];
		Vector3 P2 = points[p2];
		Vector3 P3 = points[p3];
		
		return new Vector3(
				// x
				0.5f * ((-P0.x + 3f * P1.x - 3f * P2.x + P3.x) * (t * t * t)
					+ (2f * P0.x - 5f * P1.x + 4f * P2.x - P3.x) * (t * t)
					+ (-P0.x + P2.x) * t
					+ 2f * P1.x),
				// y
				0.5f * ((-P0.y + 3f * P1.y - 3f * P2.y + P3.y) * (t * t * t)
					+ (2f * P0.y - 5f * P1.y + 4f * P2.y - P3.y) * (t * t)
					+ (-P0.y + P2.y) * t
					+ 2f * P1.y),
				// z
				0.5f * ((-P0.z + 3f * P1.z - 3f * P2.z + P3.z) * (t * t * t)
					+ (2f * P0.z - 5f * P1.z + 4f * P2.z - P3.z) * (t * t)
					+ (-P0.z + P2.z) * t
					+ 2f * P1.z));
		}
	}
