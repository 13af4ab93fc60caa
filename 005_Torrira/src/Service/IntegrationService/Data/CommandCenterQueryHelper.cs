/*
 * Synchronizes respondents from an outside source into a per-project SQL Server database, along
 * with their call histories and responses, and can also re-run quota indexing. Each public method
 * opens its own connection through DirectoryServerFacade, using the user and project id fixed at
 * construction. CreateOrUpdateRespondents gives each respondent an id, either from its external id
 * or from a database sequence, and upserts the whole batch in one SQL transaction. It also records
 * each respondent's earlier completed and call flags in a dictionary the caller passes in.
 * ExecuteUpdateRespondentsData writes histories one respondent at a time and keeps the highest
 * call number for each. It then sends those numbers with every respondent to a single responses
 * procedure, logging failures instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using Torrira.Common.Logging;
using Torrira.Service.IntegrationService.Proxies;

namespace Torrira.Service.IntegrationService.Data
{
    /// <summary>
    /// Holds only the project id and user passed to the constructor; every query and procedure call
    /// is scoped by them.
    /// </summary>
    public class CommandCenterQueryHelper
    {
        private const string RespondentUpdateSP = "IS_sp_UpdateOrCreateRespondent";
        private const string UpdateOrCreateResponsesSP = "sp_UpdateOrCreateResponses";
        private const string RespondentStartingIndexQuery = "DECLARE @RetValue bigint; exec @RetValue = VX_SP_GetSequence 'Respondent'; select @RetValue;";
        /// <summary>
        /// The {0} placeholder is filled by string.Format in ReserveRespondentStartingIndex with
        /// the highest parsed external id, which is passed as the second argument of the sequence
        /// procedure.
        /// </summary>
        private const string RespondentReservedStartingIndexQuery = "DECLARE @RetValue bigint; exec @RetValue = VX_SP_GetMaxSequence 'Respondent', {0}; select @RetValue;";
        private const string RespondentHistoricSP = "IS_sp_UpdateOrCreateRespondentHistory";
        private const string RespondentUpdateCallCount = "IS_sp_UpdateRespondentCallCount";
        private const string QuotasReindexSP = "Sp_quotasreindex";
        private int projectId;
        private UserInfoDTO userInfo;
        /// <summary>
        /// Positions in the bool arrays that ProcessRespondents stores in respondentPreviousStatus:
        /// slot 0 holds the stored completed flag, slot 1 the flag that is true when ResCall was 0.
        /// </summary>
        public const int IsCompletedStatusIndex = 0;
        public const int IsUnusedStatusIndex = 1;

        public CommandCenterQueryHelper(UserInfoDTO userInfo, int projectId)
        {
            this.projectId = projectId;
            this.userInfo = userInfo;
        }

        /// <summary>
        /// Adds ProjectId and UserId without an @ prefix; only the respondent upsert procedure uses
        /// this helper, while the other calls add their own parameters.
        /// </summary>
        private void SetBasicParameters(SqlCommand command)
        {
            command.Parameters.AddWithValue("ProjectId", projectId);
            command.Parameters.AddWithValue("UserId", userInfo.Id);
        }

        /// <summary>
        /// Returns true only when the quota table holds more than one row, so a count of 1 gives
        /// false and a count of 2 gives true.
        /// </summary>
        public bool ProjectHasQuotas()
        {
            using (var connection = DirectoryServerFacade.Current.GetProjectConnection(userInfo, projectId))
            {
                connection.Open();
                using (var command = new SqlCommand("select count(*) from quota", connection))
                {
                    return ((int)command.ExecuteScalar()) > 1;
                }
            }
        }
        /// <summary>
        /// With syncCaseIds the work runs inside an ambient TransactionScope that is completed only
        /// if ProcessRespondents returns normally; an exception skips Complete, so the scope is
        /// disposed without committing. The returned list holds only respondents that received a
        /// new id.
        /// </summary>
        public List<IRespondent> CreateOrUpdateRespondents(IEnumerable<IRespondent> respondents, bool syncCaseIds, Dictionary<string, bool[]> respondentPreviousStatus)
        {
            List<IRespondent> newRespondents = new List<IRespondent>();
            if (syncCaseIds)
            {
                using (TransactionScope scope = new TransactionScope())
                {
                    newRespondents = this.ProcessRespondents(respondents, syncCaseIds, respondentPreviousStatus);
                    scope.Complete();
                }
            }
            else
            {
                newRespondents = this.ProcessRespondents(respondents, syncCaseIds, respondentPreviousStatus);
            }
            return newRespondents;
        }

        /// <summary>
        /// Opens one connection and one ReadCommitted transaction for the whole batch, so every id
        /// lookup, status read and upsert sees the same transaction and either commits together or
        /// is rolled back together.
        /// </summary>
        private List<IRespondent> ProcessRespondents(IEnumerable<IRespondent> respondents, bool syncCaseIds, Dictionary<string, bool[]> respondentPreviousStatus)
        {
            List<IRespondent> newRespondents = new List<IRespondent>();

            using (var connection = DirectoryServerFacade.Current.GetProjectConnection(userInfo, projectId))
            {
                connection.Open();

                using (var transaction = connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        if (syncCaseIds)
                        {
                            // Every ExternalId must parse as an int, otherwise a FormatException
                            // is thrown before any row is written. An empty batch makes Max throw
                            // as well. In both cases the catch rolls back and rethrows.
                            var maxRespondentId = respondents.Max(x => int.Parse(x.ExternalId));
                            // The returned value is discarded; the call is made only so the
                            // sequence procedure runs with the highest external id before any
                            // respondent is written.
                            ReserveRespondentStartingIndex(connection, transaction, maxRespondentId);
                        }

                        foreach (var respondent in respondents)
                        {
                            var isNewRespondent = false;
                            //Some projects use manual respondent id instead of the sequence generated id
                            if (syncCaseIds)
                            {
                                // Checked before Id is overwritten, so a respondent counts as new
                                // only if it arrived without an id. For example, ExternalId "42"
                                // becomes Id "0000000042".
                                var idBeingSet = string.IsNullOrEmpty(respondent.Id);
                                respondent.Id = respondent.ExternalId.ToString().PadLeft(10, '0');
                                if (idBeingSet)
                                {
                                    isNewRespondent = true;
                                    newRespondents.Add(respondent);
                                }
                            }
                            // Reached with an empty Id only when syncCaseIds is false, because the
                            // sync branch always sets Id. A sequence value of 1234 becomes
                            // "0000001234".
                            if (string.IsNullOrEmpty(respondent.Id))
                            {
                                var respId = this.GetNewRespondentStartingIndex(connection, transaction);
                                respondent.Id = respId.ToString().PadLeft(10, '0');

                                newRespondents.Add(respondent);
                                isNewRespondent = true;
                            }

                            if (respondentPreviousStatus != null)
                            {
                                // New respondents keep false for both flags, because no stored row
                                // is read for them.
                                object respCompleted = false, respCall = false;
                                if (!isNewRespondent)
                                {
                                    // The second column is 1 when ResCall is 0 and 0 otherwise,
                                    // which matches the call flag kept at IsUnusedStatusIndex.
                                    using (var cmd = new SqlCommand("select rescompleted,  CAST(CASE WHEN ResCall = 0 THEN 1 ELSE 0 END AS Bit) from respondent where resrespondent=@ResRespondent", connection, transaction))
                                    {
                                        cmd.Parameters.AddWithValue("@ResRespondent", (object)respondent.Id ?? DBNull.Value);
                                        using (var reader = cmd.ExecuteReader())
                                        {
                                            // If no row matches, both values stay false.
                                            if (reader.Read())
                                            {
                                                respCompleted = reader[0];
                                                respCall = reader[1];
                                            }
                                        }
                                        if (respCall == null)
                                            respCall = false;
                                        if (respCompleted == null)
                                        {
                                            respCompleted = false;
                                        }
                                        else
                                        {
                                            // Merges the stored completed flag into the incoming
                                            // one, so a respondent already completed in the
                                            // database is sent back as completed even if the
                                            // source says it is not.
                                            respondent.Completed = respondent.Completed || (bool)respCompleted;
                                        }
                                    }
                                }
                                // Dictionary.Add throws on a duplicate Id, for example the same
                                // respondent twice in a batch or a dictionary reused across calls.
                                // That exception rolls back the whole batch.
                                respondentPreviousStatus.Add(respondent.Id, new bool[] { (bool)respCompleted, (bool)respCall });
                            }
                            VxLogger.Instance.LogMessage("{0} respondent {1} for project {2}", isNewRespondent ? "Creating" : "Updating", respondent.Id, projectId);
                            this.ExecuteCreateOrUpdateRespondent(connection, transaction, respondent);
                        }
                        // Commits only after every respondent has been written; any exception in
                        // the loop reaches the catch, which rolls back everything.
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
            return newRespondents;
        }

        /// <summary>
        /// The query selects a bigint, so ExecuteScalar returns a long; it is unboxed as long and
        /// then narrowed to int.
        /// </summary>
        private int GetNewRespondentStartingIndex(SqlConnection connection, SqlTransaction transaction)
        {
            using (var command = SqlCommandFactory.Create(CommandCenterQueryHelper.RespondentStartingIndexQuery, connection, transaction))
            {
                return (int)((long)command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Inlines maxRespondentId into the SQL text. The value is already an int produced by
        /// int.Parse, so only digits and a possible sign reach the string.
        /// </summary>
        private int ReserveRespondentStartingIndex(SqlConnection connection, SqlTransaction transaction, int maxRespondentId)
        {
            using (var command = SqlCommandFactory.Create(string.Format(CommandCenterQueryHelper.RespondentReservedStartingIndexQuery, maxRespondentId), connection, transaction))
            {
                return (int)((long)command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Calls the upsert procedure on the caller's connection and transaction. Optional fields
        /// go to the database as DBNull when null, except LastCallDate, which is sent as 0.
        /// </summary>
        private void ExecuteCreateOrUpdateRespondent(SqlConnection connection, SqlTransaction transaction, IRespondent respondent)
        {
            var command = SqlCommandFactory.Create(CommandCenterQueryHelper.RespondentUpdateSP, connection, transaction);
            command.CommandType = CommandType.StoredProcedure;

            this.SetBasicParameters(command);

            command.Parameters.AddWithValue("ResRespondent", respondent.Id);
            command.Parameters.AddWithValue("ResLanguage", respondent.Language);
            command.Parameters.AddWithValue("ResTimeZone", respondent.TimeZone);

            command.Parameters.AddWithValue("ResCallbackDate", (object)respondent.CallBackDate ?? DBNull.Value);
            command.Parameters.AddWithValue("ManualDialing", (object)respondent.ManualDialing ?? DBNull.Value);

            command.Parameters.AddWithValue("Resphone", (object)respondent.Phone ?? DBNull.Value);
            command.Parameters.AddWithValue("ResLastCallDate", (object)respondent.LastCallDate ?? 0);
            command.Parameters.AddWithValue("ResCompleted", respondent.Completed);
            command.Parameters.AddWithValue("ResCodeResult", respondent.ResultCode);

            command.Parameters.AddWithValue("ResPin", (object)respondent.Pin ?? DBNull.Value);
            command.Parameters.AddWithValue("ResLastCompQuest", (object)respondent.LastCompletedQuestion ?? DBNull.Value);

            command.Parameters.AddWithValue("ResActive", respondent.Active);
            command.Parameters.AddWithValue("panelistId", (object)respondent.PanelistId ?? DBNull.Value);
            command.Parameters.AddWithValue("DialingMode", (object)respondent.DialingMode ?? DBNull.Value);
            // Upserts send CollectMode -1, while the history and response writes send 2.
            command.Parameters.AddWithValue("CollectMode", -1);
            // Takes the history with the highest ExternalCallNumber; for call numbers 1, 3 and 2
            // it picks 3. With no histories, 0 is sent as the entry date.
            var lastHistory = respondent.Histories.OrderBy(history => history.ExternalCallNumber).LastOrDefault();

            command.Parameters.AddWithValue("LastA4SHistoricEntryDate", lastHistory != null ? (object)lastHistory.CallDate : (object)0);


            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Runs without a transaction. A history failure is logged and that respondent's last call
        /// number is recorded as 0; the responses are still written afterwards in a single call for
        /// the whole batch.
        /// </summary>
        public void ExecuteUpdateRespondentsData(IEnumerable<IRespondent> respondents)
        {
            using (var connection = DirectoryServerFacade.Current.GetProjectConnection(userInfo, projectId))
            {
                connection.Open();

                var respondentLastCallNumber = new Dictionary<string, int>();


                foreach (var respondent in respondents)
                {
                    var respondentMaxCallId = 0;
                    try
                    {
                        respondentMaxCallId = this.UpdateOrCreateRespondentHistories(connection, respondent);
                    }
                    catch (Exception exception)
                    {
                        VxLogger.Instance.LogError($"Unable to update respondent history for respondent id {respondent.Id} of project id {projectId}", exception);
                    }
                    // Uses the indexer, so a repeated respondent id overwrites the earlier entry
                    // instead of throwing; the last entry wins.
                    respondentLastCallNumber[respondent.Id] = respondentMaxCallId;
                }
                try
                {
                    this.UpdateOrCreateResponses(connection, respondents, respondentLastCallNumber);
                }
                catch (Exception exception)
                {
                    VxLogger.Instance.LogError($"Unable to update respondent responses for respondents {string.Join(", ", respondents.Select(respondent => respondent.Id))} of project id {projectId}", exception);
                }
            }
        }

        /// <summary>
        /// Writes histories in CallDate order. Each procedure call returns a call number, which is
        /// stored back on the history. The respondent's call count procedure then runs, and the
        /// method returns the highest call number, for example 6 if the calls returned 5 and 6. A
        /// respondent with no histories returns 0 without touching the database. A failure partway
        /// through leaves the earlier histories written.
        /// </summary>
        private int UpdateOrCreateRespondentHistories(SqlConnection connection, IRespondent respondent)
        {
            if (respondent.Histories.FirstOrDefault() != null)
            {
                foreach (var history in respondent.Histories.OrderBy(h => h.CallDate))
                {
                    var command = SqlCommandFactory.Create(CommandCenterQueryHelper.RespondentHistoricSP, connection, null);
                    command.CommandType = CommandType.StoredProcedure;

                    command.Parameters.AddWithValue("A4SCallNumber", history.ExternalCallNumber);
                    command.Parameters.AddWithValue("ProjectId", projectId);
                    command.Parameters.AddWithValue("CollectMode", 2);
                    command.Parameters.AddWithValue("HisRespondent", respondent.Id);
                    command.Parameters.AddWithValue("HisResult", history.Result);
                    command.Parameters.AddWithValue("HisCallDate", history.CallDate);
                    command.Parameters.AddWithValue("HisCallDuration", history.Duration);
                    command.Parameters.AddWithValue("HisStartQuestion", history.StartQuestion);
                    command.Parameters.AddWithValue("HisEndQuestion", history.EndQuestion);
                    history.CallNumber = (int)command.ExecuteScalar();
                }
                var updateCallCountCommand = SqlCommandFactory.Create(CommandCenterQueryHelper.RespondentUpdateCallCount, connection, null);
                updateCallCountCommand.CommandType = CommandType.StoredProcedure;
                updateCallCountCommand.Parameters.AddWithValue("ResRespondent", respondent.Id);
                updateCallCountCommand.ExecuteNonQuery();
                return respondent.Histories.Max(h => h.CallNumber);
            }
            return 0;
        }

        /// <summary>
        /// Sends every respondent in one procedure call. ResponseListSqlParameter builds the
        /// parameter from the respondents and the last call numbers gathered per respondent. The
        /// modification time is stamped with UTC now.
        /// </summary>
        private void UpdateOrCreateResponses(SqlConnection connection, IEnumerable<IRespondent> respondents, IReadOnlyDictionary<string, int> respondentLastCallNumber)
        {
            using (var command = SqlCommandFactory.Create(CommandCenterQueryHelper.UpdateOrCreateResponsesSP, connection, null))
            {
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(ResponseListSqlParameter.Create("Responses", respondents, respondentLastCallNumber));
                command.Parameters.AddWithValue("ProjectId", projectId);
                command.Parameters.AddWithValue("CollectMode", 2);
                command.Parameters.AddWithValue("ModifiedBy", userInfo.Id);
                command.Parameters.AddWithValue("Modified", DateTime.UtcNow);
                command.Parameters.AddWithValue("Source", "A4S");

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// IsNull turns an empty table into 0, so the first value returned is 1; otherwise it
        /// returns the current maximum plus 1.
        /// </summary>
        private int GetNextRespondent(SqlConnection connection, SqlTransaction transaction)
        {
            using (var command = SqlCommandFactory.Create("SELECT CAST((IsNULL(Max(ResRespondent),0) + 1) AS Int) FROM [Respondent]", connection, transaction))
            {
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Runs the quota reindex procedure once for this project and user, on its own connection
        /// and without a transaction.
        /// </summary>
        public void ReindexQuotasForRespondents()
        {
            using (var connection = DirectoryServerFacade.Current.GetProjectConnection(userInfo, projectId))
            {
                connection.Open();
                using (var command = SqlCommandFactory.Create(CommandCenterQueryHelper.QuotasReindexSP, connection, null))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@ProjectId", this.projectId);
                    command.Parameters.AddWithValue("@UserId", this.userInfo.Id);

                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
