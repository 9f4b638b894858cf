using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a screen's reveal one step after another: each step acts on its target, then the sequence
/// waits the step's time (what its action returns) before calling the step's completion and going on.
/// </summary>
public class UIAnimationSequencer : MonoBehaviour
{
	public enum StepTypes
	{
		SetActive,
		UpdateLabel,
		PlayAnimation,
	}

	public delegate float StepAction(object data, GameObject target, float time);
	public delegate void StepComplete(object data, GameObject target, float time);

	private class Step
	{
		public StepAction action;
		public object data;
		public GameObject target;
		public float time;
		public StepComplete onComplete;
	}

	private Queue<Step> m_steps = new Queue<Step>();
	private Step m_current;
	private float m_wait;
	private bool m_paused;

	public void AddStep(StepTypes type, object data, GameObject target, float time = 0f, StepComplete onComplete = null)
	{
		StepAction action = null;
		switch (type)
		{
			case StepTypes.SetActive:
				action = SetActive;
				break;
			case StepTypes.UpdateLabel:
				action = UpdateLabel;
				break;
			case StepTypes.PlayAnimation:
				action = PlayAnimation;
				break;
		}
		AddStep(action, data, target, time, onComplete);
	}

	/// <summary>
	/// A step without an action is a pause of its time.
	/// </summary>
	public void AddStep(StepAction action, object data, GameObject target = null, float time = 0f, StepComplete onComplete = null)
	{
		Step step = new Step();
		step.action = action;
		step.data = data;
		step.target = target;
		step.time = time;
		step.onComplete = onComplete;
		m_steps.Enqueue(step);
	}

	/// <summary>
	/// Steps play as soon as they are queued; Begin only lifts a pause.
	/// </summary>
	public void Begin()
	{
		m_paused = false;
	}

	public void Pause(bool pause)
	{
		m_paused = pause;
	}

	private void Update()
	{
		if (m_paused)
		{
			return;
		}
		m_wait -= Time.deltaTime;
		// One step starts a frame at most, so what a step switches on has started before the next.
		if (m_wait <= 0f)
		{
			if (m_current != null)
			{
				Step done = m_current;
				m_current = null;
				if (done.onComplete != null)
				{
					done.onComplete(done.data, done.target, done.time);
				}
			}
			if (m_steps.Count == 0)
			{
				m_wait = 0f;
				return;
			}
			m_current = m_steps.Dequeue();
			m_wait += (m_current.action != null) ? m_current.action(m_current.data, m_current.target, m_current.time) : m_current.time;
		}
	}

	private float SetActive(object data, GameObject target, float time)
	{
		target.SetActive((bool)data);
		return time;
	}

	private float UpdateLabel(object data, GameObject target, float time)
	{
		target.GetComponent<UILabel>().text = (string)data;
		return time;
	}

	private float PlayAnimation(object data, GameObject target, float time)
	{
		Animation anim = target.GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play();
		}
		return time;
	}
}
