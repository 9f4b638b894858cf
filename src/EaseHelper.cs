/*
 * Plays a chain of eased spans back to back, driven by elapsed time. AddSpan appends a span, and
 * each Update adds its delta to one shared clock, then walks the spans, summing their durations
 * until it reaches the one that holds the clock, and sets Value from that span's curve. Ease turns
 * a 0..1 progress into the curve's value. It handles linear, spring and punch itself and builds
 * every other curve from an ease-in family taken from the type's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a sequence of eased spans, one after the other; Value is where the sequence stands.
/// </summary>
public class EaseHelper
{
	private class Span
	{
		public float from;
		public float to;
		public float duration;
		public EaseType easeType;
	}

	private List<Span> m_spans = new List<Span>();
	private float m_time = 0f;
	private float m_value = 0f;

	public float Value { get { return m_value; } }

	public void Reset()
	{
		m_spans.Clear();
		m_time = 0f;
		m_value = 0f;
	}

	public void AddSpan(float from, float to, float duration, EaseType easeType)
	{
		Span span = new Span();
		span.from = from;
		span.to = to;
		span.duration = duration;
		span.easeType = easeType;
		m_spans.Add(span);
		// Recomputes Value at once without moving the clock, so a span added after the chain has
		// finished continues from the clock's current position.
		Update(0f);
	}

	public void Update(float deltaTime)
	{
		m_time += deltaTime;
		float start = 0f;
		foreach (Span span in m_spans)
		{
			// A zero-duration span never matches here, so its end value is taken with no division
			// by zero. An empty list leaves Value unchanged.
			if (m_time < start + span.duration)
			{
				// Example: spans of 1s (0→10) and 2s (10→20) at clock 1.5 pass the first span
				// (start becomes 1) and give t = 0.25 in the second, so Value = 10 +
				// 10·Ease(0.25).
				float t = (m_time - start) / span.duration;
				m_value = span.from + (span.to - span.from) * Ease(span.easeType, t);
				return;
			}
			start += span.duration;
			// Past the last span, Value stays at that span's end.
			m_value = span.to;
		}
	}

	public static float Ease(EaseType easeType, float t)
	{
		string name = easeType.ToString();
		if (easeType == EaseType.linear)
			return t;
		if (easeType == EaseType.spring)
			return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + (1.2f * (1f - t)));
		if (easeType == EaseType.punch)
			return t == 0f || t == 1f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f);
		// Strips the in/out prefix to leave the family name. Any name that matches no family case
		// falls to the bounce curve.
		Func<float, float> easeIn = EaseIn(name.Replace("easeInOut", "").Replace("easeIn", "").Replace("easeOut", ""));
		if (name.StartsWith("easeInOut"))
			return t < 0.5f ? easeIn(t * 2f) * 0.5f : 1f - easeIn((1f - t) * 2f) * 0.5f;
		if (name.StartsWith("easeOut"))
			return 1f - easeIn(1f - t);
		return easeIn(t);
	}

	private static Func<float, float> EaseIn(string family)
	{
		switch (family)
		{
			case "Quad": return t => t * t;
			case "Cubic": return t => t * t * t;
			case "Quart": return t => t * t * t * t;
			case "Quint": return t => t * t * t * t * t;
			case "Sine": return t => 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case "Expo": return t => t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case "Circ": return t => 1f - Mathf.Sqrt(1f - t * t);
			case "Back": return t => t * t * (2.70158f * t - 1.70158f);
			case "Elastic": return t => t == 0f || t == 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * (2f * Mathf.PI) / 0.3f);
			default: return t => 1f - BounceOut(1f - t);
		}
	}

	private static float BounceOut(float t)
	{
		if (t < 1f / 2.75f)
			return 7.5625f * t * t;
		if (t < 2f / 2.75f)
			return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
		if (t < 2.5f / 2.75f)
			return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
		return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
	}
}
