using System.Collections.Generic;
using Rules;
using UnityEngine;

/// <summary>
/// A point of the track where something happens to a racer (a jump, a turn, the finish). When a
/// racer first triggers it, the node gives the racer its statuses, with itself as their caster;
/// every trigger then fires its event on the racer, from the node. m_eventNames are the trigger
/// events (EventTriggerAgent) the node answers; m_endNodeName names the node that ends its action
/// (a turn's exit) in the same scene node.
/// </summary>
public class EventNode : MonoBehaviour
{
	public int m_ID;
	public string[] m_rulesStatuses = new string[0];
	public string[] m_eventNames = new string[0];
	public string m_endNodeName = string.Empty;
	public float dist;

	private List<GameObject> m_statusTargets = new List<GameObject>();

	public void Trigger(GameObject target, string eventName)
	{
		RulesHandle rulesHandle = target.GetComponent<RulesHandle>();
		if (!m_statusTargets.Contains(target))
		{
			m_statusTargets.Add(target);
			foreach (string statusName in m_rulesStatuses)
			{
				Status status = RulesManager.Instance().GetByName<Status>(statusName, true);
				if (status != null)
				{
					rulesHandle.RulesMixin.AddStatus(status, gameObject, target);
				}
			}
		}
		rulesHandle.FireEvent(eventName, gameObject, target);
	}

	public void ResetTrigger(GameObject target)
	{
		m_statusTargets.Remove(target);
	}
}
