using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial's pointer: the rules aim it at a UI element (SET_ATTENTION_ARROW_TARGET) and it
/// stays on that element until aimed elsewhere. Every arrow in the scene is listed; an arrow
/// without a target hides itself.
/// </summary>
public class AttentionArrow : MonoBehaviour
{
	public static List<AttentionArrow> AttentionArrowInstances = new List<AttentionArrow>();

	private UIElementTag m_target;

	public void Awake()
	{
		AttentionArrowInstances.Add(this);
		if (m_target == null)
		{
			gameObject.SetActive(false);
		}
	}

	public void OnDestroy()
	{
		AttentionArrowInstances.Remove(this);
	}

	public void SetTarget(UIElementTag target)
	{
		m_target = target;
		transform.position = target.transform.position;
	}

	public void Update()
	{
		if (m_target != null)
		{
			transform.position = m_target.transform.position;
		}
	}
}
