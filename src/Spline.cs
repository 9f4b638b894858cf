using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path through control points, sampled once into a polyline so that distances along it and
/// percentages of its length (arc length) can be read.
/// </summary>
public class Spline : MonoBehaviour
{
	private const int SAMPLES_PER_SECTION = 10;

	public Transform[] m_controlPoints = new Transform[0];

	private List<Vector3> m_points;
	private List<float> m_distances;

	public float PathLength
	{
		get
		{
			CacheIfNeeded();
			return m_distances[m_distances.Count - 1];
		}
	}

	public List<Vector3> GetCachedDistancePoints()
	{
		CacheIfNeeded();
		return m_points;
	}

	public float GetPercentage(float dist)
	{
		return PathLength > 0f ? Mathf.Clamp01(dist / PathLength) : 0f;
	}

	public Vector3 GetPointAtPercentage(float percentage)
	{
		CacheIfNeeded();
		float dist = Mathf.Clamp01(percentage) * PathLength;
		for (int i = 1; i < m_points.Count; i++)
		{
			if (dist <= m_distances[i] || i == m_points.Count - 1)
			{
				float section = m_distances[i] - m_distances[i - 1];
				float t = section > 0f ? (dist - m_distances[i - 1]) / section : 0f;
				return Vector3.Lerp(m_points[i - 1], m_points[i], t);
			}
		}
		return m_points[0];
	}

	/// <summary>
	/// Returns the index of the polyline section closest to position. The whole path is searched,
	/// so a racer moved back along it (a rewind) is still found.
	/// </summary>
	public int GetClosestPointOnPath(Vector3 position, int startIndex, out Vector3 closest, out float percentage)
	{
		CacheIfNeeded();
		int bestIndex = 0;
		float bestDistSqr = float.MaxValue;
		float bestDist = 0f;
		closest = m_points[0];
		for (int i = 1; i < m_points.Count; i++)
		{
			Vector3 a = m_points[i - 1];
			Vector3 section = m_points[i] - a;
			float t = section.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, section) / section.sqrMagnitude) : 0f;
			Vector3 point = a + section * t;
			float distSqr = (position - point).sqrMagnitude;
			if (distSqr < bestDistSqr)
			{
				bestDistSqr = distSqr;
				bestIndex = i - 1;
				closest = point;
				bestDist = m_distances[i - 1] + section.magnitude * t;
			}
		}
		percentage = GetPercentage(bestDist);
		return bestIndex;
	}

	private void CacheIfNeeded()
	{
		if (m_points != null)
			return;

		m_points = new List<Vector3>();
		m_distances = new List<float>();
		int samples = Mathf.Max(1, (m_controlPoints.Length - 1) * SAMPLES_PER_SECTION);
		for (int i = 0; i <= samples; i++)
		{
			Vector3 point = m_controlPoints.Length > 2 ? iTween.PointOnPath(m_controlPoints, (float)i / samples) : Vector3.Lerp(m_controlPoints[0].position, m_controlPoints[m_controlPoints.Length - 1].position, (float)i / samples);
			m_distances.Add(m_points.Count == 0 ? 0f : m_distances[m_distances.Count - 1] + Vector3.Distance(m_points[m_points.Count - 1], point));
			m_points.Add(point);
		}
	}
}
