/*
 * Each frame appends the main player's speed, scaled by SpeedModel.MPS_TO_KPH, to a rolling list
 * capped at m_samples that drops its oldest value. OnGUI draws the list as bars inside m_area,
 * scaled to its largest value.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug overlay (SpeedModel.m_debugPlotSpeed): plots the main player's speed over the last
/// samples.
/// </summary>
public class PlotGraph : MonoBehaviour
{
	public int m_samples = 100;
	public Rect m_area = new Rect(10, 80, 200, 100);

	private List<float> m_values = new List<float>();

	void Update()
	{
		if (!Singleton<LevelManager>.Exists || Singleton<LevelManager>.Instance.MainPlayer == null)
			return;

		m_values.Add(Singleton<LevelManager>.Instance.MainPlayer.GetComponent<SpeedModel>().GetCurrentSpeed() * SpeedModel.MPS_TO_KPH);
		if (m_values.Count > m_samples)
			m_values.RemoveAt(0);
	}

	void OnGUI()
	{
		// Starting at 1 avoids dividing by zero when the list is empty or every speed is 0; each
		// bar is m_area.width / m_samples wide, e.g. 200 / 100 = 2.
		float max = 1f;
		foreach (float value in m_values)
			max = Mathf.Max(max, value);

		GUI.Box(m_area, "SPEED (max " + max.ToString("0") + ")");
		float width = m_area.width / m_samples;
		for (int i = 0; i < m_values.Count; i++)
		{
			float height = m_values[i] / max * m_area.height;
			GUI.Box(new Rect(m_area.x + i * width, m_area.yMax - height, width, height), string.Empty);
		}
	}
}
