/*
 * Builds respondent filter SQL whose placeholders line up with a parameter list built separately.
 * The condition builder turns each filter value into a comparison with a numbered placeholder.
 * GetQueryRespondentsIdsParams creates one parameter per interviewer id under the same prefix and
 * index, so the two lists stay matched by position.
 */
using System;
using System.Linq;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.FilterLib;
using Torrira.Parser;

namespace Torrira.Business.IntegrationService.Data
{
    /// <summary>
    /// A <see cref="ISqlConditionBuilder"/> that will build the properly parameterized conditions.
    /// </summary>
    public class ParameterizedSqlConditionBuilder : ISqlConditionBuilder
    {
        #region Fields

        private readonly string _fieldName;
        private readonly string _parameterName;

        #endregion

        #region Constructor
        public ParameterizedSqlConditionBuilder(string fieldName, string parameterName)
        {
            _fieldName = fieldName;
            _parameterName = parameterName;
        }

        #endregion

        #region Methods

        public string BuildSqlCondition(Common.Sql.WhereConditionStringCollection collection)
        {
            string result = string.Empty;

            int iCount = 0;
            foreach (string value in collection.Values)
            {
                // NULL is recognised in any letter case and written as IS NULL, because an
                // equality test against NULL matches no row.
                if (value.ToUpper() != "NULL")
                {
                    result = Common.Sql.Tools.ConcatSqlCondition(result, string.Format("{0}={1}{2}", _fieldName, _parameterName, iCount), true, false);
                }
                else
                {
                    result = Common.Sql.Tools.ConcatSqlCondition(result, _fieldName + " IS NULL", true, false);
                }
                iCount++;
            }
            return result;
        }
        #endregion
    }

    /// <summary>
    /// Static helper class that will construct the query used to filter respondents.
    /// </summary>
    public static class RespondentQueryHelper
    {
        private const String RespIdParamParameterName = "@RespIdParam";

        public static VxDbParameter[] GetQueryRespondentsIdsParams(FilterDefinition filterParameters, string search = null)
        {
            var ids = filterParameters.InterviewerIds.Values;
            // One slot per id plus one for a non-empty search; e.g. three ids and the search ann
            // give four parameters, the last being @SearchText with the value %ann%.
            var respondentsIdSqlString = new VxDbParameter[(ids.Count)+ (!(string.IsNullOrEmpty(search))?1:0)];
            for (int i = 0; i < ids.Count; i++)
            {
                respondentsIdSqlString[i] = new VxDbParameter(VxDbType.Sql, $"{RespIdParamParameterName}{i}", ids[i]);
            }
            if (!string.IsNullOrEmpty(search))
            {
                respondentsIdSqlString[ids.Count] = new VxDbParameter(VxDbType.Sql, $"@SearchText", $"%{search}%");
            }

            return respondentsIdSqlString;
        }


        /// <summary>
        /// The prefix given here is the same one used to name the parameters, so the placeholders
        /// in the condition refer to parameters that exist.
        /// </summary>
        public static Torrira.Parser.RespondentFilterGeneratorOptions Options { get; } = new RespondentFilterGeneratorOptions(new IntegrationService.Data.ParameterizedSqlConditionBuilder("ResIntervCall", RespIdParamParameterName));
    }
}
