using System.Collections.Generic;
using UnityEngine;
using Rules;

/// <summary>
/// Gives a GameObject its rules state (a RulesMixin) and fires rules events on it. Unless a call
/// says otherwise, this object is both the source and the target of an event.
/// </summary>
public class RulesHandle : MonoBehaviour
{
	protected RulesMixin m_rulesMixin;

	public RulesMixin RulesMixin
	{
		get { return m_rulesMixin; }
	}

	public void Awake()
	{
		m_rulesMixin = new RulesMixin(gameObject);
	}

	public bool IsInitialized()
	{
		return m_rulesMixin != null;
	}

	public void Update()
	{
		m_rulesMixin.Update();
	}

	public void FireEvent(string eventName)
	{
		FireEvent(eventName, gameObject, gameObject);
	}

	public void FireEvent(string eventName, object target)
	{
		FireEvent(eventName, gameObject, target);
	}

	public void FireEvent(string eventName, object source, object target)
	{
		m_rulesMixin.OnEvent(eventName, source, target, null);
	}

	public void FireEventWithArg(string eventName, object source, object target, string argName, float value)
	{
		FireEventWithArgs(eventName, source, target, new string[] { argName }, new object[] { value });
	}

	public void FireEventWithArgs(string eventName, object source, object target, string[] argNames, object[] values)
	{
		Dictionary<string, object> args = new Dictionary<string, object>();
		for (int i = 0; i < argNames.Length; ++i)
		{
			args[argNames[i]] = values[i];
		}
		m_rulesMixin.OnEvent(eventName, source, target, args);
	}

	/// <summary>
	/// Runs the rules of the list that are bound to eventName, as if this object held them.
	/// </summary>
	public void FireEventOnRuleList(string eventName, List<Rule> ruleList)
	{
		m_rulesMixin.OnEventOnRuleList(eventName, ruleList, gameObject, gameObject, null);
	}
}
