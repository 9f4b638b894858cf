/*
 * Runs a search on a target, given the results found so far and a first flag.
 */
using System.Collections.Generic;

namespace Rules
{
    public interface ISearchCallback
    {
        List<object> Evaluate(Search search, object searchTarget, List<object> found, bool first);
    }
}
