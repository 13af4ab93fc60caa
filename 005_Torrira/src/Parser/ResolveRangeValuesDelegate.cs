using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Parser
{
    /// <summary>
    /// Fills _resultList with the choice number and code of each choice of the range.
    /// </summary>
    public delegate void ResolveRangeValuesDelegate(string _questionAlias, string _range, ISortedListEx _resultList);
}
