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
		new EVENT_ARG(),
		new GOLD_MEDALS(),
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

	/// <summary>
	/// The Nth mission of a node is complete once the node's best rating reaches N.
	/// </summary>
	public bool IsMissionComplete(object target, string name)
	{
		foreach (Campaign campaign in RulesManager.instance.GetAllOfType<Campaign>())
		{
			foreach (Node node in campaign.nodeList)
			{
				int index = node.missionList.FindIndex(m => m.name == name);
				if (index >= 0)
				{
					return GetNodeRating(node) > index;
				}
			}
		}
		return false;
	}

	private static int GetNodeRating(Node node)
	{
		LevelResultsStats stats;
		GameManager.Instance.SavedData.LevelResults.TryGetValue(node.id, out stats);
		return stats != null ? stats.ratingAchieved : 0;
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
		Transform at = ((GameObject)target).transform;
		return Utilities.WorldObjectHelpers.SpawnObject(source as GameObject, spawnObject.gameObjectName, spawnObject, at.position, at.rotation);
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

	/// <summary>
	/// Stops the sounds the status started.
	/// </summary>
	public void OnStatusRemoved(RulesMixin rm, StatusInstance si)
	{
		if (Singleton<Audio.AudioManager>.Exists)
		{
			Singleton<Audio.AudioManager>.Instance.StatusExpired(si);
		}
	}

	public void OnStatusUpdated(RulesMixin rm, StatusInstance si)
	{
	}

	public void OnStatusRestored(RulesMixin rm, StatusInstance si)
	{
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

	/// <summary>
	/// The number of gold medals won on the selected campaign.
	/// </summary>
	public class GOLD_MEDALS : IConditionCallback
	{
		public float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context)
		{
			Campaign campaign = RulesManager.instance.GetByName<Campaign>(GameManager.Instance.SessionData.selectedCampaign);
			int count = 0;
			foreach (Node node in campaign.nodeList)
			{
				if (GetNodeRating(node) >= node.missionList.Count)
				{
					count++;
				}
			}
			return count;
		}
	}
}
