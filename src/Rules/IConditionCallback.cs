/*
 * Scores a condition for a target as a float; it takes the found-status list by ref, so it can
 * fill or replace it.
 */
using System.Collections.Generic;

namespace Rules
{
    public interface IConditionCallback
    {
        float Evaluate(Condition condition, object conditionTarget, object self, ref List<StatusInstance> foundStatus, RuleContext context);
    }
}
