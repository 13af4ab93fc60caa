/*
 * Builds a table-valued SqlParameter of type dbo.ResponseList with one row per mention under each
 * respondent, answer and matrix. Create wraps the value from GetValue, which is null unless some
 * respondent has a mention and the call-number map is present. Rows come from a lazy iterator that
 * reuses one SqlDataRecord and overwrites only the columns that change at each nesting level. So
 * each row must be read before the next is requested, and the rows are produced when SqlClient
 * enumerates the parameter at execution, not when Create runs.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Server;
using Torrira.Service.IntegrationService.Proxies;

namespace Torrira.Service.IntegrationService.Data
{
    /// <summary>
    /// RPS_RESPONDENT varchar(10),
    /// RPS_QUESTION nvarchar(32),
    /// RPS_MATRIX bigint,
    /// RPS_MENTION int,
    /// RPS_TYPE int,
    /// RPS_CONTENT nvarchar(100)
    /// RPS_OPENED nvarchar(max)
    /// </summary>
    public class ResponseListSqlParameter
    {
        public const string TypeName = "dbo.ResponseList";

        /// <summary>
        /// These ordinals index both the metadata array and the record setters. Table-valued
        /// parameter columns are matched by position, so this order must follow the column order of
        /// dbo.ResponseList.
        /// </summary>
        private const int RpsRespondentOrdinal = 0;
        private const int RpsQuestionOrdinal = 1;
        private const int RpsMatrixOrdinal = 2;
        private const int RpsMentionOrdinal = 3;
        private const int RpsTypeOrdinal = 4;
        private const int RpsContentOrdinal = 5;
        private const int RpsOpenedOrdinal = 6;
        private const int CallIdOrdinal = 7;

        public static SqlParameter Create(string parameterName, 
            IEnumerable<IRespondent> respondents, 
            IReadOnlyDictionary<string, int> respondentLastCallNumber)
        {
            // Structured with a TypeName makes SqlClient send the record sequence as a table of
            // that user-defined type.
            return new SqlParameter(parameterName, GetValue(respondents, respondentLastCallNumber))
            {
                SqlDbType = SqlDbType.Structured,
                TypeName = TypeName
            };
        }
        private static IEnumerable<SqlDataRecord> GetValue(
            IEnumerable<IRespondent> respondents, 
            IReadOnlyDictionary<string, int> respondentLastCallNumber)
        {
            // Respondents are enumerated here by Any and again by the iterator, so the sequence
            // must yield the same items both times. Example: one respondent whose answer has a
            // matrix with one mention passes, while no mention anywhere gives null.
            if (respondents != null
                && respondents.Any(HasAnswer)
                && respondentLastCallNumber != null)
            {
                return GetSqlDataRecords(respondents, respondentLastCallNumber);
            }
            return null;
        }
        /// <summary>
        /// Null respondents, answers and matrices count as empty, so the check walks down to the
        /// first non-empty Mentions.
        /// </summary>
        private static bool HasAnswer(IRespondent respondent)
        {
            return respondent != null && respondent.Answers.Any(HasMatrix);
        }
        private static bool HasMatrix(IAnswer answer)
        {
            return answer != null && answer.Matrices.Any(HasMention);
        }
        private static bool HasMention(IMatrix matrix)
        {
            return matrix != null && matrix.Mentions.Any();
        }
        private static IEnumerable<SqlDataRecord> GetSqlDataRecords(
            IEnumerable<IRespondent> respondents, 
            IReadOnlyDictionary<string, int> respondentLastCallNumber)
        {
            var metaDatas = new SqlMetaData[8];
            metaDatas[RpsRespondentOrdinal] = new SqlMetaData("RpsRespondent", SqlDbType.VarChar, 10);
            metaDatas[RpsQuestionOrdinal] = new SqlMetaData("RpsQuestion", SqlDbType.NVarChar, 32);
            metaDatas[RpsMatrixOrdinal] = new SqlMetaData("RpsMatrix", SqlDbType.BigInt);
            metaDatas[RpsMentionOrdinal] = new SqlMetaData("RpsMention", SqlDbType.Int);
            metaDatas[RpsTypeOrdinal] = new SqlMetaData("RpsType", SqlDbType.Int);
            metaDatas[RpsContentOrdinal] = new SqlMetaData("RpsContent", SqlDbType.NVarChar, 100);
            metaDatas[RpsOpenedOrdinal] = new SqlMetaData("RpsOpened", SqlDbType.NVarChar, SqlMetaData.Max);
            metaDatas[CallIdOrdinal] = new SqlMetaData("CallId", SqlDbType.Int);


            // One record serves every yielded row, and values set at an outer loop level stay in
            // place for all rows beneath it.
            var record = new SqlDataRecord(metaDatas);
            
            // do not remove this line, mandatory value
            record.SetInt32(RpsTypeOrdinal, 0);

            foreach (var respondent in respondents)
            {
                record.SetString(RpsRespondentOrdinal, respondent.Id);
                // Respondent ids missing from the map get CallId 0. Example: with R1 mapped to 3,
                // every R1 row carries 3 and every R2 row carries 0.
                if (respondentLastCallNumber.TryGetValue(respondent.Id, out int lastCallNumber))
                {
                    record.SetInt32(CallIdOrdinal, lastCallNumber);
                }
                else
                {
                    record.SetInt32(CallIdOrdinal, 0);
                }

                #region ANSWER
                foreach (var answer in respondent.Answers)
                {
                    record.SetString(RpsQuestionOrdinal, answer.VariableName);

                    #region MATRIX
                    foreach (var matrix in answer.Matrices)
                    {
                        record.SetInt64(RpsMatrixOrdinal, matrix.Index);

                        #region MENTION
                        // Each mention becomes one row: two mentions under one matrix give two
                        // rows sharing respondent, question and matrix but differing in mention
                        // index, content and open text.
                        foreach (var mention in matrix.Mentions)
                        {
                            record.SetInt32(RpsMentionOrdinal, mention.Index);
                            // Content and open text are set or cleared on every row; otherwise the
                            // previous mention's value would be sent again.
                            if (mention.Value == null)
                            {
                                record.SetDBNull(RpsContentOrdinal);
                            }
                            else
                            {
                                record.SetString(RpsContentOrdinal, mention.Value);
                            }
                            if (mention.OpenEnd == null)
                            {
                                record.SetDBNull(RpsOpenedOrdinal);
                            }
                            else
                            {
                                record.SetString(RpsOpenedOrdinal, mention.OpenEnd);
                            }
                            yield return record;
                        }
                        #endregion
                    }
                    #endregion
                }
                #endregion
            }
        }
    }
}
