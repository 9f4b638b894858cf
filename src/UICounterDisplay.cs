/*
 * Animates a label counting from one number to another, firing rules events on the named rules
 * object at the start, on each visible change and at the end.
 */
using UnityEngine;

using Rules;

[RequireComponent (typeof (RulesHandle))]
public class UICounterDisplay : MonoBehaviour
{
	public UILabel m_label;
	public float m_value = 10.0f;
	
	public enum TickType
	{
		Speed,
		Time,
	};
	public TickType m_tickType = TickType.Speed;
	
	private float m_time = 0;
	private float m_timer = 0;
	private float m_initialCount = 0;
	private float m_finalCount = 0;
	private bool m_ticking = false;
	
	public string m_rulesObjectName;
	
	private Rules.ObjectDesc m_objectDesc;
	
	private RulesHandle m_rulesHandle;
	
	public void Awake ()
	{		
		m_rulesHandle = gameObject.GetComponent<RulesHandle>();
		m_objectDesc = Rules.RulesManager.instance.GetByName<Rules.ObjectDesc>(m_rulesObjectName);
	}
	
	public void Display (float from, float to)
	{
		// Equal values show the number at once and fire no events.
		if( from == to ) {
			m_ticking = false;
			m_label.text = from.ToString();
			return;
		}

		m_ticking = true;
		m_timer = 0;
		
		m_initialCount = from;
		m_finalCount = to;

		switch (m_tickType) {
		case TickType.Speed:	
			// Speed treats m_value as units per second, so counting from 0 to 50 at 10 takes 5
			// seconds. Time uses m_value directly as the duration.
			m_time = Mathf.Abs(m_finalCount - m_initialCount) / m_value;
			break;
		case TickType.Time:
			m_time = m_value;
			break;
		}

		m_rulesHandle.FireEventOnRuleList("ui_counter_start", m_objectDesc.ruleList);
	}
	
	public void Update ()
	{
		if (m_ticking)
		{
			m_timer += Time.deltaTime;
			// Mathf.Lerp clamps its fraction, so overshooting the timer still shows exactly the
			// final value, truncated to an int.
			string value = ((int)Mathf.Lerp (m_initialCount, m_finalCount, m_timer / m_time)).ToString ();
			if (!m_label.text.Equals(value))
			{
				m_rulesHandle.FireEventOnRuleList("ui_counter_tick", m_objectDesc.ruleList);
				m_label.text = value;
			}
			
			if (m_timer >= m_time)
			{
				m_ticking = false;
				m_rulesHandle.FireEventOnRuleList("ui_counter_end", m_objectDesc.ruleList);
			}
		}
	}
}
