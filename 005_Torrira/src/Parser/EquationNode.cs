using System;
using System.Collections.Generic;

namespace Torrira.Parser
{
    /// <summary>
    /// A node of a parsed equation: AND, OR or NOT of its children, or a condition
    /// "alias operator value[,value...]".
    /// </summary>
    [Serializable]
    internal class EquationNode
    {
        internal enum NodeKind { And, Or, Not, Condition }

        internal EquationNode(NodeKind _kind)
        {
            Kind = _kind;
            Children = new List<EquationNode>();
            Values = new List<VxToken>();
        }

        internal NodeKind Kind { get; private set; }
        internal List<EquationNode> Children { get; private set; }
        internal VxToken Alias { get; set; }
        /// <summary>=, ==, &lt;&gt;, !=, &lt;, &gt;, &lt;= or &gt;=.</summary>
        internal string Operator { get; set; }
        internal List<VxToken> Values { get; private set; }
        internal string QuestionMask { get; set; }
        internal int QuestionMaxMention { get; set; }

        /// <summary>$Q, the respondent id, rather than a question.</summary>
        internal bool IsRespondentId
        {
            get { return Alias.getText().Equals("$Q", StringComparison.OrdinalIgnoreCase); }
        }

        internal bool IsEquality { get { return Operator == "=" || Operator == "=="; } }
        internal bool IsInequality { get { return Operator == "<>" || Operator == "!="; } }
    }
}
