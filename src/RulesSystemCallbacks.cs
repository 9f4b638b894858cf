using System;
using System.Collections.Generic;
using UnityEngine;
using Rules;
using TalviNia;

/// <summary>
/// The game's side of the rules engine: game objects, their RulesHandles, the affects of
/// RulesAffectCallbacks and the conditions the rules data tests, by class name.
/// </summary>
public class RulesSystemCallbacks : IGameCallbacks
{
	public static RulesSystemCallbacks Instance;

	public static IConditionCallback[] conditionCallbacks = new IConditionCallback[] {
		new HAS_STATUS_TAG(),
		new EVENT_ARG(),
	};

	private Dictionary<string, IAffectCallback> m_affects = new Dictionary<string, IAffectCallback>(StringComparer.Ordinal);

	/// <summary>
	/// Installs the game in the rules engine; call it before reading any rules data.
	/// </summary>
	public static void Init()
	{
		Instance = new RulesSystemCallbacks();
		foreach (IAffectCallback affect in RulesAffectCallbacks.Get())
		{
			Instance.m_affects[affect.GetType().Name] = affect;
		}
		foreach (IConditionCallback condition in conditionCallbacks)
		{
			RulesManager.instance.conditionCallbacks[condition.GetType().Name] = condition;
		}
		RulesManager.instance.callbacks = Instance;
	}

	/// <summary>
	/// What killing the target is worth: its LootValue modifiers.
	/// </summary>
	public float GetTotalValueFromTarget(object target)
	{
		return GetRulesMixin(target).GetModifier(ModifierType.LootValue);
	}

	public string GetLocalizedStringByLocID(string locID)
	{
		return LocManager.Instance.GetLocString(locID);
	}

	public string GetDebugName(object target)
	{
		GameObject go = target as GameObject;
		return go != null ? go.name : Convert.ToString(target);
	}

	public object GetGameObjectByName(object source, string name)
	{
		return GameObject.Find(name);
	}

	public void Log(string s)
	{
		Debug.Log(s);
	}

	public void Error(string s)
	{
		Debug.LogError(s);
	}

	public float GetPower(object target)
	{
		return GetRulesMixin(target).GetModifier(ModifierType.Power);
	}

	public float GetMaxHealth(object target)
	{
		return GetObjectDefinition(target).health + GetRulesMixin(target).GetModifier(ModifierType.Health);
	}

	public int GetLevel(object target)
	{
		return GetObjectDefinition(target).level;
	}

	public int GetNumberAquired(object target, string name)
	{
		int count = 0;
		foreach (StatusInstance si in GetRulesMixin(target).StatusList)
		{
			if (si.status.name == name)
			{
				count++;
			}
		}
		return count;
	}

	public string GetObjectName(object target)
	{
		return ((GameObject)target).name;
	}

	public bool IsMissionComplete(object target, string name)
	{
		return false;
	}

	public object GetInstanceController(object target)
	{
		return ((GameObject)target).transform.root.gameObject;
	}

	public object FindChildWithName(object obj, string name)
	{
		Transform child = ((GameObject)obj).transform.Find(name);
		return child != null ? child.gameObject : null;
	}

	public object GetCreator(object target)
	{
		return ((GameObject)target).GetComponent<ObjectDescription>().Creator;
	}

	public Rules.Object GetObjectDefinition(object target)
	{
		return ((GameObject)target).GetComponent<ObjectDescription>().ObjectDefinitionReference;
	}

	/// <summary>
	/// Milliseconds of game time, so statuses stand still while the game is paused.
	/// </summary>
	public int GetTickCount()
	{
		return (int)(Time.time * 1000.0f);
	}

	public void TriggerAffect(object source, object target, float value, RuleContext context, Rule rule)
	{
		IAffectCallback affect;
		if (m_affects.TryGetValue(rule.affect, out affect))
		{
			affect.Execute(source, target, value, context, rule);
		}
		else
		{
			Error("Rule " + rule.name + ": no affect named " + rule.affect);
		}
	}

	public object SpawnObject(object source, object target, float value, RuleContext context, Rule rule, Rules.Object spawnObject)
	{
		return null;
	}

	public void OnStartCall(int callID, object contextData)
	{
	}

	public void OnEndCall(int callID, bool isTickEvent)
	{
	}

	public RulesMixin GetRulesMixin(object gameObject)
	{
		RulesHandle handle = ((GameObject)gameObject).GetComponent<RulesHandle>();
		return handle != null ? handle.RulesMixin : null;
	}

	public void OnStatusAdded(RulesMixin rm, StatusInstance si)
	{
	}

	public void OnStatusRemoved(RulesMixin rm, StatusInstance si)
	{
	}

	public void OnStatusUpdated(RulesMixin rm, StatusInstance si)
	{
	}

	public void OnStatusRestored(RulesMixin rm, StatusInstance si)
	{
	}

	/// <summary>
	/// The number of the condition target's statuses tagged valueStr.
	/// </summary>
	public class HAS_STATUS_TAG : IConditionCallback
	{
		public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
		{
			RulesManager.GetRulesMixin(conditionTarget).HasStatusWithTag(condition.valueStr, ref foundStatus);
			return foundStatus.Count;
		}
	}

	/// <summary>
	/// The event's argument named valueStr (FireEventWithArg(s)); 0 when the event has none.
	/// </summary>
	public class EVENT_ARG : IConditionCallback
	{
		public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
		{
			object arg;
			if (context == null || context.args == null || !context.args.TryGetValue(condition.valueStr, out arg))
			{
				return 0.0f;
			}
			return Convert.ToSingle(arg);
		}
	}
}
