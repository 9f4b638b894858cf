/*
 * States a node can be in, from HIDDEN at zero through COOLDOWN.
 */
namespace Rules
{
    public enum NodeState
    {                       
        HIDDEN,
        AVAILABLE,
        UNAVAILABLE,
        CURRENT,
        COLLECT,
		COOLDOWN,
    }
}
