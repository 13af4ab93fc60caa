using System;
using System.Collections.Generic;

namespace Torrira.Parser
{
    /// <summary>
    /// What VxParser.buildTree gives: the tree of the equation (null for an empty one) and the
    /// messages of every error met, syntax or recognition.
    /// </summary>
    [Serializable]
    public class ParsingResult
    {
        private readonly List<string> m_errors = new List<string>();

        internal ParsingResult(string _equation)
        {
            Equation = _equation;
        }

        public string Equation { get; private set; }
        public List<string> Errors { get { return m_errors; } }
        internal EquationNode Root { get; set; }
    }
}
