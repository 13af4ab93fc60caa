using System;
using System.Collections;
using Torrira.Common.Collections;

namespace Torrira.Parser
{
    /// <summary>
    /// Fills _resultList with every choice code of the question.
    /// </summary>
    public delegate void ResolveQuestionChoicesDelegate(string _questionAlias, ArrayList _resultList);
}
