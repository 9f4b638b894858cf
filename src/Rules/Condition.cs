using System.Collections.Generic;
using TalviNia;

namespace Rules
{
	/// <summary>
	/// A test run by the IConditionCallback class named type, whose result is compared with value
	/// (between value and value2 for RNG; NONE holds when the result is not 0). locName and datas
	/// describe the condition to the player when it fails.
	/// </summary>
	public class Condition
	{
		public string type;
		public Comparison comparison;
		public float value;
		public float value2;
		public string valueStr;
		public LocString locName;

		public KeyValueData datas = new KeyValueData();

		public bool Evaluate(object conditionTarget, object self, RuleContext context)
		{
			IConditionCallback callback;
			if (type == null || !RulesManager.instance.conditionCallbacks.TryGetValue(type, out callback))
			{
				RulesManager.instance.callbacks.Error("Condition: no condition callback named " + type);
				return false;
			}

			List<StatusInstance> foundStatus = new List<StatusInstance>();
			float result = callback.Evaluate(this, conditionTarget, self, ref foundStatus, context);
			switch (comparison)
			{
			case Comparison.GT:
				return result > value;
			case Comparison.LT:
				return result < value;
			case Comparison.EQ:
				return result == value;
			case Comparison.NE:
				return result != value;
			case Comparison.GTE:
				return result >= value;
			case Comparison.LTE:
				return result <= value;
			case Comparison.RNG:
				return result >= value && result <= value2;
			default:
				return result != 0.0f;
			}
		}
	}
}
