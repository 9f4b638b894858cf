using System;
using System.Collections.Generic;

namespace Rules
{
	/// <summary>
	/// The rules state of one object: its active statuses, whose modifiers and tags it reports and
	/// whose rules answer the events fired on it. A rule's affect gets the event's source as its
	/// source and, unless the rule picks another, the event's target as its target.
	/// Each status also hears "status_added" and "status_removed" when it starts and ends.
	/// </summary>
	public class RulesMixin
	{
		private static int s_nextStatusID;
		private static int s_nextCallID;

		private object m_owner;
		private List<StatusInstance> m_statusList = new List<StatusInstance>();

		public RulesMixin(object owner)
		{
			m_owner = owner;
		}

		public IEnumerable<StatusInstance> StatusList
		{
			get { return m_statusList; }
		}

		public StatusInstance AddStatus(Status status, object caster, object target)
		{
			return AddStatus(status, caster, target, status.duration);
		}

		/// <summary>
		/// duration is in seconds, -1 for no end. Adding a status that is already active stacks a new
		/// instance (combine NONE), replaces it (REPLACE) or merges the values and restarts it.
		/// </summary>
		public StatusInstance AddStatus(Status status, object caster, object target, float duration)
		{
			IGameCallbacks callbacks = RulesManager.instance.callbacks;
			int now = callbacks.GetTickCount();

			StatusInstance existing = m_statusList.Find(s => s.status == status);
			if (existing != null && status.combine == StatusCombine.REPLACE)
			{
				RemoveStatus(existing);
			}
			else if (existing != null && status.combine != StatusCombine.NONE)
			{
				existing.value = Combine(status.combine, existing.value, status.value);
				existing.startTick = now;
				existing.duration = duration;
				callbacks.OnStatusUpdated(this, existing);
				return existing;
			}

			StatusInstance si = new StatusInstance();
			si.id = ++s_nextStatusID;
			si.status = status;
			si.caster = caster;
			si.target = target;
			si.startTick = now;
			si.lastTick = now;
			si.duration = duration;
			si.value = status.value;
			m_statusList.Add(si);

			callbacks.OnStatusAdded(this, si);
			RunStatusRules(si, "status_added", caster, target, null, false);
			return si;
		}

		private static float Combine(StatusCombine combine, float a, float b)
		{
			switch (combine)
			{
			case StatusCombine.MAX:
				return Math.Max(a, b);
			case StatusCombine.MIN:
				return Math.Min(a, b);
			default:
				return a + b;
			}
		}

		public void RemoveStatus(StatusInstance si)
		{
			if (m_statusList.Remove(si))
			{
				RulesManager.instance.callbacks.OnStatusRemoved(this, si);
				RunStatusRules(si, "status_removed", si.caster, si.target, null, false);
			}
		}

		public void RemoveStatus(Status status)
		{
			foreach (StatusInstance si in m_statusList.FindAll(s => s.status == status))
			{
				RemoveStatus(si);
			}
		}

		/// <summary>
		/// Ends the statuses whose time is up and sends "tick" to those due one.
		/// </summary>
		public void Update()
		{
			int now = RulesManager.instance.callbacks.GetTickCount();
			foreach (StatusInstance si in m_statusList.ToArray())
			{
				if (si.HasExpired(now))
				{
					RemoveStatus(si);
				}
				else if (si.status.tickTime > 0.0f && now - si.lastTick >= (int)(si.status.tickTime * 1000.0f))
				{
					si.lastTick = now;
					RunStatusRules(si, "tick", m_owner, m_owner, null, true);
				}
			}
		}

		public float GetModifier(ModifierType type)
		{
			float total = 0.0f;
			foreach (StatusInstance si in m_statusList)
			{
				foreach (Modifier m in si.status.modifierList)
				{
					if (m.type == type)
					{
						total += m.value;
					}
				}
			}
			return total;
		}

		public bool HasStatusWithTag(string tag)
		{
			List<StatusInstance> found = null;
			return HasStatusWithTag(tag, ref found);
		}

		/// <summary>
		/// found, when not null, receives every active status carrying the tag.
		/// </summary>
		public bool HasStatusWithTag(string tag, ref List<StatusInstance> found)
		{
			bool has = false;
			foreach (StatusInstance si in m_statusList)
			{
				if (si.status.tags.Contains(tag))
				{
					has = true;
					if (found != null)
					{
						found.Add(si);
					}
				}
			}
			return has;
		}

		public void OnEvent(string eventName, object source, object target, Dictionary<string, object> args)
		{
			foreach (StatusInstance si in m_statusList.ToArray())
			{
				if (m_statusList.Contains(si))
				{
					RunStatusRules(si, eventName, source, target, args, false);
				}
			}
		}

		public void OnDisableAI(object target)
		{
			OnEvent("disable_ai", target, target, null);
		}

		/// <summary>
		/// Runs the rules of the list bound to eventName, outside any status.
		/// </summary>
		public void OnEventOnRuleList(string eventName, List<Rule> ruleList, object source, object target, Dictionary<string, object> args)
		{
			RunRules(ruleList, MakeContext(eventName, source, target, args, null), false);
		}

		private void RunStatusRules(StatusInstance si, string eventName, object source, object target, Dictionary<string, object> args, bool isTickEvent)
		{
			RunRules(si.status.ruleList, MakeContext(eventName, source, target, args, si), isTickEvent);
		}

		private RuleContext MakeContext(string eventName, object source, object target, Dictionary<string, object> args, StatusInstance parentStatus)
		{
			RuleContext context = new RuleContext();
			context.eventName = eventName;
			context.source = source;
			context.target = target;
			context.args = args;
			context.rulesMixin = this;
			context.parentStatus = parentStatus;
			return context;
		}

		private void RunRules(List<Rule> ruleList, RuleContext context, bool isTickEvent)
		{
			IGameCallbacks callbacks = RulesManager.instance.callbacks;
			int callID = ++s_nextCallID;
			callbacks.OnStartCall(callID, context);
			foreach (Rule rule in ruleList.ToArray())
			{
				if (rule.eventName == context.eventName)
				{
					RunRule(rule, context);
				}
			}
			callbacks.OnEndCall(callID, isTickEvent);
		}

		private void RunRule(Rule rule, RuleContext context)
		{
			if (rule.conditions != null && !rule.conditions.Evaluate(rule.name, context.target, m_owner, null, context))
			{
				return;
			}

			IGameCallbacks callbacks = RulesManager.instance.callbacks;
			object target;
			switch (rule.target)
			{
			case TargetType.SELF:
				target = m_owner;
				break;
			case TargetType.CALLER:
				target = context.source;
				break;
			case TargetType.STATUS_CREATOR:
				target = context.parentStatus != null ? context.parentStatus.caster : null;
				break;
			case TargetType.INSTANCE_CONTROLLER:
				target = callbacks.GetInstanceController(m_owner);
				break;
			case TargetType.PARENT:
				target = callbacks.GetCreator(m_owner);
				break;
			default:
				target = context.target;
				break;
			}

			if (!string.IsNullOrEmpty(rule.affect))
			{
				float value = rule.affectValue;
				object arg;
				if (rule.valueArg != null && context.args != null && context.args.TryGetValue(rule.valueArg, out arg))
				{
					value = Convert.ToSingle(arg);
				}
				callbacks.TriggerAffect(context.source, target, value, context, rule);
			}

			if (rule.statusAffect != StatusAffect.NONE)
			{
				ApplyStatusAffect(rule, target, context);
			}
		}

		/// <summary>
		/// Acts on the rule's own status, or for a rule outside any status on the target's statuses
		/// named valueStr. Durations are in seconds.
		/// </summary>
		private void ApplyStatusAffect(Rule rule, object target, RuleContext context)
		{
			RulesMixin mixin = this;
			List<StatusInstance> instances = new List<StatusInstance>();
			if (context.parentStatus != null)
			{
				instances.Add(context.parentStatus);
			}
			else
			{
				mixin = RulesManager.GetRulesMixin(target);
				instances = mixin.m_statusList.FindAll(s => s.status.name == rule.valueStr);
			}

			IGameCallbacks callbacks = RulesManager.instance.callbacks;
			foreach (StatusInstance si in instances)
			{
				switch (rule.statusAffect)
				{
				case StatusAffect.EXPIRE_STATUS:
				case StatusAffect.REMOVE_STATUS:
					mixin.RemoveStatus(si);
					continue;
				case StatusAffect.RESET_STATUS_DURATION:
					si.startTick = callbacks.GetTickCount();
					break;
				case StatusAffect.INC_STATUS_DURATION:
					si.duration += rule.affectValue;
					break;
				case StatusAffect.SET_STATUS_VALUE:
					si.value = rule.affectValue;
					break;
				case StatusAffect.INC_STATUS_VALUE:
					si.value += rule.affectValue;
					break;
				default:
					callbacks.Error("Rule " + rule.name + ": status affect " + rule.statusAffect + " is not supported");
					return;
				}
				callbacks.OnStatusUpdated(mixin, si);
			}
		}
	}
}
