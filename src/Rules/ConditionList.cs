using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// Conditions joined by type (AND, OR, or their negations NAND, NOR). An empty list holds.
	/// </summary>
	public class ConditionList
	{
		public ConditionListType type;

		[XmlElement("condition")]
		public List<Condition> conditionList = new List<Condition>();

		/// <summary>
		/// fails, when given, receives every condition that did not hold.
		/// </summary>
		public bool Evaluate(string debugTag, object conditionTarget, object self, List<Condition> fails = null)
		{
			return Evaluate(debugTag, conditionTarget, self, fails, null);
		}

		public bool Evaluate(string debugTag, object conditionTarget, object self, List<Condition> fails, RuleContext context)
		{
			if (conditionList.Count == 0)
			{
				return true;
			}

			int passed = 0;
			foreach (Condition condition in conditionList)
			{
				if (condition.Evaluate(conditionTarget, self, context))
				{
					passed++;
				}
				else if (fails != null)
				{
					fails.Add(condition);
				}
			}

			bool all = passed == conditionList.Count;
			bool any = passed > 0;
			bool result;
			switch (type)
			{
			case ConditionListType.OR:
				result = any;
				break;
			case ConditionListType.NAND:
				result = !all;
				break;
			case ConditionListType.NOR:
				result = !any;
				break;
			default:
				result = all;
				break;
			}

			RulesManager.Trace(debugTag + ": conditions " + (result ? "hold" : "fail"));
			return result;
		}
	}
}
