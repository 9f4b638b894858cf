// Stands in for NGUI 2.x UITweener, TweenPosition and SpringPosition: tweens run over frames and stop at their end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float m_factor = 0f;

	/// <summary>
	/// Moves linearly over duration and plays once, then disables itself; NGUI's animation curve,
	/// loop and ping-pong styles, delay and finish callback have no counterpart here.
	/// </summary>
	void Update()
	{
		m_factor += (duration > 0f) ? Time.deltaTime / duration : 1f;
		if (m_factor >= 1f)
		{
			m_factor = 1f;
			Sample(1f, true);
			enabled = false;
		}
		else
		{
			Sample(m_factor, false);
		}
	}

	public void Reset()
	{
		m_factor = 0f;
		Sample(0f, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.m_factor = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.from = comp.transform.localPosition;
		comp.to = pos;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update()
	{
		// Closes the same share of the remaining distance each second, whatever the frame rate.
		float share = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
		Vector3 pos = Vector3.Lerp(transform.localPosition, target, share);
		if ((pos - target).sqrMagnitude < 0.0001f)
		{
			pos = target;
			enabled = false;
		}
		transform.localPosition = pos;
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPosition>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
