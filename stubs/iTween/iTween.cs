// Stands in for iTween (Pixelplacement): ValueTo tweens a number over frames, FadeUpdate fades renderers, PointOnPath walks a path.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	float m_from;
	float m_to;
	float m_time;
	float m_elapsed;
	GameObject m_updateTarget;
	string m_onUpdate;

	// Sends onupdate the value each frame, eased out exponentially (iTween's default), to onupdatetarget or the tweened object.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_from = Convert.ToSingle(args["from"]);
		tween.m_to = Convert.ToSingle(args["to"]);
		tween.m_time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.m_updateTarget = args.Contains("onupdatetarget") ? (GameObject)args["onupdatetarget"] : target;
		tween.m_onUpdate = args["onupdate"] as string;
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		float t = (m_time > 0f) ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		float value = (t >= 1f) ? m_to : m_from + (m_to - m_from) * (1f - Mathf.Pow(2f, -10f * t));
		if (m_onUpdate != null && m_updateTarget != null)
		{
			m_updateTarget.SendMessage(m_onUpdate, value, SendMessageOptions.DontRequireReceiver);
		}
		if (t >= 1f)
		{
			Destroy(this);
		}
	}

	// One step of a fade towards alpha, to be called every frame; time is how long the whole fade takes.
	public static void FadeUpdate(GameObject target, float alpha, float time)
	{
		float step = (time > 0f) ? Mathf.Clamp01(Time.deltaTime / time) : 1f;
		foreach (Renderer r in target.GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.materials)
			{
				Color c = m.color;
				c.a += (alpha - c.a) * step;
				m.color = c;
			}
		}
	}

	// The point at percent of a Catmull-Rom curve through the path's points, its ends extended straight.
	public static Vector3 PointOnPath(Transform[] path, float percent)
	{
		Vector3[] pts = new Vector3[path.Length + 2];
		for (int i = 0; i < path.Length; i++)
		{
			pts[i + 1] = path[i].position;
		}
		pts[0] = pts[1] + (pts[1] - pts[2]);
		pts[pts.Length - 1] = pts[pts.Length - 2] + (pts[pts.Length - 2] - pts[pts.Length - 3]);
		int sections = pts.Length - 3;
		int current = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
		float u = percent * sections - current;
		Vector3 a = pts[current];
		Vector3 b = pts[current + 1];
		Vector3 c = pts[current + 2];
		Vector3 d = pts[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}
}
