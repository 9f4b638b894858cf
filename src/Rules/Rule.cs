namespace Rules
{
	/// <summary>
	/// When eventName is fired and the conditions hold, the rule acts on its target: affect names
	/// the IAffectCallback class to run, then statusAffect changes the rule's own status (for a rule
	/// outside a status, the target's statuses named valueStr). The affect gets the event argument
	/// valueArg as its value when the event carries it, affectValue otherwise.
	/// </summary>
	public class Rule : NamedResource
	{
		public string eventName;
		public ConditionList conditions;
		public TargetType target;
		public StatusAffect statusAffect;
		public string affect;
		public string valueStr;
		public float affectValue;
		public string valueArg;

		public KeyValueData data = new KeyValueData();

		public AffectData affectData;
	}
}
