using System;

namespace Torrira.Parser
{
    /// <summary>
    /// How RespondentFilterGenerator writes the interviewer condition: through the given builder
    /// (parameterized), or with the ids as literals when there is none (Default).
    /// </summary>
    [Serializable]
    public class RespondentFilterGeneratorOptions
    {
        private static readonly RespondentFilterGeneratorOptions m_default = new RespondentFilterGeneratorOptions(null);
        private readonly ISqlConditionBuilder m_interviewerConditionBuilder;

        public RespondentFilterGeneratorOptions(ISqlConditionBuilder _interviewerConditionBuilder)
        {
            m_interviewerConditionBuilder = _interviewerConditionBuilder;
        }

        public static RespondentFilterGeneratorOptions Default
        {
            get { return m_default; }
        }

        public ISqlConditionBuilder InterviewerConditionBuilder
        {
            get { return m_interviewerConditionBuilder; }
        }
    }
}
