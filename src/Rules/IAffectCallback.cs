/*
 * Hook that applies an effect from source to target with a value, a context and a rule.
 */
namespace Rules
{
    public interface IAffectCallback
    {
        void Execute(object source, object target, float value, RuleContext context, Rule rule);
    }
}
