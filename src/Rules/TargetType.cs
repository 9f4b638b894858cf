/*
 * Kinds of target a rule can aim at, from self to caller.
 */
namespace Rules
{
    public enum TargetType
	{
		NONE,
		SELF,
		SELECTED,
		RULE_TARGET,
		INSTANCE_CONTROLLER,
		STATUS_CREATOR,
		PARENT,
		CALLER
    }
}
