using System;
using Torrira.Common.Sql;

namespace Torrira.Parser
{
    /// <summary>
    /// Builds the condition that selects the respondents of the filter's interviewers.
    /// </summary>
    public interface ISqlConditionBuilder
    {
        string BuildSqlCondition(WhereConditionStringCollection collection);
    }
}
