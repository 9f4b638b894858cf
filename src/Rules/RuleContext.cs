using System.Collections.Generic;

namespace Rules
{
	/// <summary>
	/// The event a rule runs for: parentStatus is the status holding the rule (null for rule lists).
	/// </summary>
	public class RuleContext
	{
		public string eventName;
		public object source;
		public object target;
		public RulesMixin rulesMixin;
		public StatusInstance parentStatus;
		public Dictionary<string, object> args;
	}
}
