/*
 * Builds, installs and runs the SQL Server stored procedures that recompute quota strata and their
 * counters for one project, as a background or web business task. Each stratum criterion read from
 * the Quota table is parsed into a ParsingResult. Several query generators then turn it into SQL
 * text for different scopes: all respondents, one respondent, a list of respondent ids, and one
 * importation wave. These texts are embedded into generated procedures, which RecomputeQuotas then
 * calls. A static per-project dictionary and an SQL application lock keep concurrent runs on the
 * same project in order.
 */
namespace Torrira.Data.BusinessProcess
{
	using System;
	using System.Collections.Generic;
    using System.Collections.Concurrent;
	using System.Data;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using Torrira.Business.BusinessProcess;
	using Torrira.Common.DataAccessLayer;
	using Torrira.Common.SyntaxParser;
	using Torrira.Parser;
    using Torrira.Service;
    using System.Diagnostics;

    /// <summary>
    /// A serializable business task whose three constructors choose between a whole-project
    /// recompute, an importation-wave recompute, a single-respondent recompute, and a
    /// stored-procedure regeneration. TaskProcess first generates the procedures when it is asked
    /// to, or when QuotasCalculator.DoStoredProcIsEmpty reports any of four procedure names. It
    /// then runs RecomputeQuotas when doRecomputeQuotas is set.
    /// </summary>
    [Serializable]
	public class QuotaCalculationTask : BusinessTask
	{
		#region Constants
		private const string CST_SQL_SP_CREATESP = "CREATE PROCEDURE dbo.{0}\r\n";
		private const string CST_SQL_SP_AS = "AS\r\n";
		/// <summary>
		/// Every parameter line except the last ends with a comma and uses the plain template, and
		/// the final one uses the LAST variant. The callers therefore decide which template to use
		/// from which optional parameters will follow.
		/// </summary>
		private const string CST_SQL_SP_PARAM = "  {0} {1},\r\n";
		private const string CST_SQL_SP_LASTPARAM = "  {0} {1}\r\n";
		private const string CST_SQL_SP_PARAMWITHDEFAULT = "  {0} {1} = {2},\r\n";
		private const string CST_SQL_SP_LASTPARAMWITHDEFAULT = "  {0} {1} = {2}\r\n";
		private const string CST_SQL_TRACE = "IF @Trace = 1 PRINT convert(char(23), getutcdate(), 126) + ' : {0}'\r\n";

		/// <summary>
		/// These templates label each generated stratum block as a single-line SQL comment.
		/// Criterion and increment question text is passed through ToSingleLineComment first so
		/// that a newline cannot end the comment early.
		/// </summary>
		private const string CST_RECOMPSP_STRATUMCOMMENT = "-- QuotaId:{0} Stratum:{1} Criterion:{2}";
        private const string CST_RECOMPSP_STRATUMCOMMENT_INCREMENT = "-- QuotaId:{0} Stratum:{1} Criterion:{2} IncrementQuestion:{3}";

        /// <summary>
        /// The table variable is keyed by respondent, so it holds one stratum's members at a time.
        /// The generated SQL deletes its rows before each stratum and merges them into Stratum
        /// afterwards.
        /// </summary>
        const string MERGE_TEMP_TABLE = @"DECLARE @TempStratum TABLE ( StrRespondent varchar(10)  primary key,  IncrementValue int DEFAULT 1);";
		const string GLOBAL_STRATA_MERGE_CMD = @"MERGE Stratum 
    USING @TempStratum as src 
                ON (  Stratum.StrRespondent = src.StrRespondent AND Stratum.StrQuotaId = {0} ) 
                WHEN NOT MATCHED BY TARGET 
                            THEN INSERT(StrQuotaId,StrStratum,StrRespondent,IncrementValue)  
                                        VALUES ({0}, {1},src.StrRespondent,src.IncrementValue) 
                WHEN MATCHED  AND Stratum.StrQuotaId = {0}  
                            THEN UPDATE SET Stratum.IncrementValue = src.IncrementValue  
                WHEN NOT MATCHED BY SOURCE  AND Stratum.StrQuotaId =  {0}  
                            THEN DELETE  ; 
";
        /// <summary>
        /// This has the same shape as the global merge but without the NOT MATCHED BY SOURCE
        /// delete. Stratum rows of respondents outside the imported wave therefore survive an
        /// importation-wave recompute.
        /// </summary>
        const string IWAVE_STRATA_MERGE_CMD =
        @"MERGE Stratum 
    USING @TempStratum as src 
                ON (  Stratum.StrRespondent = src.StrRespondent  AND Stratum.StrQuotaId = {0} ) 
                WHEN NOT MATCHED BY TARGET 
                            THEN INSERT(StrQuotaId,StrStratum,StrRespondent,IncrementValue)  
                                        VALUES ({0}, {1},src.StrRespondent,src.IncrementValue) 
                WHEN MATCHED  AND Stratum.StrQuotaId = {0}  
                            THEN UPDATE SET Stratum.IncrementValue = src.IncrementValue;  
";
        const string RESP_STRATA_MERGE_CMD =
        @"--Merge TempStratum with Stratum  
MERGE Stratum  
    USING #TempStratum as src  
                ON (  Stratum.StrRespondent = src.StrRespondent AND Stratum.StrQuotaId = src.StrQuotaId)  
                WHEN NOT MATCHED BY TARGET  
                            THEN INSERT(StrQuotaId,StrStratum,StrRespondent,IncrementValue)   
                                        VALUES (src.StrQuotaId, src.StrStratum,src.StrRespondent,src.IncrementValue)  
                WHEN MATCHED     
                            THEN UPDATE SET Stratum.IncrementValue = src.IncrementValue   
                WHEN NOT MATCHED BY SOURCE  AND Stratum.StrRespondent = @ResRespondent   
                            THEN DELETE  ;  
";
        /// <summary>
        /// The primary key is (StrQuotaId, StrRespondent) rather than just the respondent because
        /// this table accumulates the rows of all strata for one respondent and is never cleared
        /// between strata.
        /// </summary>
        const string TEMP_STRATUM_TBL =
        @"--Create Temp Stratum Table  
CREATE TABLE #TempStratum ( StrRespondent varchar(10) NOT NULL, StrStratum int , StrQuotaId  int , IncrementValue int Default 1,  
CONSTRAINT [PK_Stratum] PRIMARY KEY CLUSTERED   
(  StrQuotaId  ASC, StrRespondent  ASC )   
   WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]   
) ON [PRIMARY]   
";
        #endregion
        DBQuestionnaire questionnaire;
		/// <summary>
		/// A value of 0 means no importation wave. RecomputeQuotas calls the wave procedure only
		/// for a non-zero number.
		/// </summary>
		int importationWaveNo;
		OnQuotaCalculationProgress onProgress;

		/// <summary>
		/// A null or empty value means the task is not scoped to one respondent. Any other value
		/// sends RecomputeQuotas to sp_RecomputeStratumAndQuotasRespondent.
		/// </summary>
		string resrespondent;

		/// <summary>
		/// TaskProcess regenerates the procedures when doGenerateStoredProc is set. Only a task
		/// with this flag may queue behind a running calculation on the same project.
		/// </summary>
		bool doGenerateStoredProc;
		bool doRecomputeQuotas;

		/// <summary>
		/// These are strata whose generated insert query is collected into a separate SQL batch
		/// during generation. A null list means none are collected, and RecomputeQuotas then calls
		/// the global procedure.
		/// </summary>
		List<int> stratumsIdsForIntelligentRecompute;


		/// <summary>
		/// Update Progress function
		/// </summary>
		private void DoQuotaCalculationProgress(double _currentStrata, double _strataCount)
		{
			// Full precision value
			this.progress = (_currentStrata / _strataCount) * 100.0;

			// progress is the percentage of strata processed. For example, with 10 strata and a
			// recompute planned the caller passes 20 as the count, so the 10th stratum yields 10 /
			// 20 * 100 = 50. The optional callback receives the raw counts, not the percentage.
			if (this.onProgress != null)
				this.onProgress(_currentStrata, _strataCount);
		}

		/// <summary>
		/// Building the drop guarded by a sysobjects lookup with xtype 'P' lets the following
		/// CREATE PROCEDURE run whether or not the procedure already exists. The name is
		/// concatenated into the SQL text as given.
		/// </summary>
		private string GenerateDropStoredProcStatement(string _procName)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("IF exists(select * from sysobjects where xtype = 'P' and name = '" + _procName + "' )\r\n");
			sb.Append("begin\r\n");
			sb.Append("DROP PROCEDURE " + _procName + "\r\n");
			sb.Append("end\r\n");

			return sb.ToString();
		}

		/// <summary>
		/// Null and empty input are returned unchanged. Otherwise each CR and LF becomes a space,
		/// so "a\r\nb" becomes "a  b".
		/// </summary>
		private static string ToSingleLineComment(string _text)
		{
			if (string.IsNullOrEmpty(_text))
				return _text;

			return _text.Replace("\r", " ").Replace("\n", " ");
		}


		/// <summary>
		/// Strata locking stored proc
		/// </summary>
		private void CreateRecomputeStrataCapiStoredProc(VxDbClient _dbClient, string _strataQueries)
		{
			// The procedure is dropped before the new text is built and executed, because CREATE
			// PROCEDURE fails on an existing name.
			StringBuilder sql = new StringBuilder();

			//remove and add the stored proc for capi
			_dbClient.ExecuteQuery(this.GenerateDropStoredProcStatement("sp_RecomputeStratumAndQuotasCapiClient"));

			sql.AppendLine("CREATE PROCEDURE dbo.sp_RecomputeStratumAndQuotasCapiClient");
			sql.AppendLine("    @userId int");
			sql.AppendLine("AS");
			sql.AppendLine("-- Droping Stratum constraint");
			// Constraints on stratum are disabled while all rows are deleted and re-inserted by
			// the strata queries, and are re-enabled at the end of the procedure body.
			sql.AppendLine("ALTER TABLE dbo.stratum NOCHECK CONSTRAINT ALL");
			sql.AppendLine();
			sql.AppendLine("-- Cleaning the Stratum table");
			sql.AppendLine("DELETE FROM stratum");
			sql.AppendLine();

			sql.AppendLine("-- Strata Adjustements Queries");
			sql.AppendLine(_strataQueries);
			sql.AppendLine();

			sql.AppendLine("--Recompute counter for the quotasagent (CAPI)");
			// frequency in quotasagent is reset for the given agent. It becomes the count of
			// joined respondents with rescompleted = 1 whose resintervcall is numeric and equals
			// @userId, summed per stratum and interviewer.
			sql.AppendLine("UPDATE quotasagent set frequency=completed from quotasagent");
			sql.AppendLine("inner join ( select stratumno,interviewerid, sum(completed) as completed from ");
			sql.AppendLine(" ( select stratum as stratumno,agentid as interviewerid, ");
			sql.AppendLine("  case when rescompleted=1 then 1 else 0 end as completed ");
			sql.AppendLine("  from quotasagent ");
			sql.AppendLine("  left outer join quota on qtstratum=stratum ");
			sql.AppendLine("  left outer join stratum on stratum=strstratum ");
            sql.AppendLine(" left outer join respondent r on strrespondent=resrespondent and IsNumeric(resintervcall)=1 and resintervcall=@userId");
            sql.AppendLine("  where AgentId=@userId");
			sql.AppendLine("  ) a ");
			sql.AppendLine(" group by stratumno,interviewerid ) b on stratum=stratumno and agentid=@userId");

			// Activating Stratum constraint 
			sql.Append("ALTER TABLE dbo.stratum CHECK CONSTRAINT ALL\r\n");

			_dbClient.ExecuteQuery(sql.ToString());
		}

		/// <summary>
		/// Strata locking stored proc
		/// Support Strata expression with int
		/// Version sql server 2000
		/// </summary>
		private void CreateRecomputeStrataGlobalStoredProc(VxDbClient _dbClient, string _strataQueries, bool _forImportationWave,bool allowAdvancedParameters)
		{
			StringBuilder sql = new StringBuilder();

			// The importation-wave and plain variants get different names, so both procedures can
			// exist side by side.
			string spName = (_forImportationWave ? "sp_RecomputeStratumAndQuotasForImportWave" : "sp_RecomputeStratumAndQuotas");

			//remove and add the stored proc for the global
			_dbClient.ExecuteQuery(this.GenerateDropStoredProcStatement(spName));

			sql.AppendFormat(CST_SQL_SP_CREATESP, spName);

			sql.AppendFormat(CST_SQL_SP_PARAM, "@ProjectId", "int");

            // The template choice works as follows. With both flags false, @UserId is the last
            // parameter and has no comma. With (true, true) the order is @ProjectId, @UserId,
            // @ImportationWaveNo with a comma, then @DisableStratumCleaning bit = 0, @QuotaId int
            // = null, and finally @Trace bit = 0.
            sql.AppendFormat(bool.Parse((!(_forImportationWave || allowAdvancedParameters)).ToString()) ? CST_SQL_SP_LASTPARAM : CST_SQL_SP_PARAM, "@UserId", "int");

			bool tempBool= bool.Parse((!allowAdvancedParameters).ToString());
			if (_forImportationWave)
				sql.AppendFormat(tempBool? CST_SQL_SP_LASTPARAM : CST_SQL_SP_PARAM, "@ImportationWaveNo", "int");
		    if (allowAdvancedParameters)
		        sql.AppendFormat(CST_SQL_SP_PARAMWITHDEFAULT, "@DisableStratumCleaning", "bit", "0");
            if (allowAdvancedParameters)
            sql.AppendFormat(CST_SQL_SP_PARAMWITHDEFAULT, "@QuotaId", "int", "null");
            if (allowAdvancedParameters)
            sql.AppendFormat(CST_SQL_SP_LASTPARAMWITHDEFAULT, "@Trace", "bit", "0");

			sql.AppendFormat(CST_SQL_SP_AS);
			sql.AppendLine("SET NOCOUNT ON");
			sql.AppendLine();
            if (_forImportationWave)
            {
                sql.AppendLine("CREATE TABLE #PrecompiledRespondent");
                sql.AppendLine("(ResRespondent varchar(10) PRIMARY KEY, ResCallCount int)");
                sql.AppendLine("INSERT INTO #PrecompiledRespondent");
                sql.AppendLine("SELECT ResRespondent, ResCallCount FROM Respondent WITH(nolock) WHERE ResWaveImportNo = @ImportationWaveNo");
                sql.AppendLine();
            }
            if (allowAdvancedParameters)
                sql.AppendLine("IF @DisableStratumCleaning = 0 AND @QuotaID is null");
            // With advanced parameters the preceding IF applies to this single DELETE, so the
            // table is kept when cleaning is disabled or when @QuotaId is given.
            sql.AppendLine("DELETE FROM Stratum");
			if(_forImportationWave)
				sql.AppendLine("WHERE EXISTS (SELECT 1 FROM #PrecompiledRespondent WHERE ResRespondent = StrRespondent)");
			sql.AppendLine();
			
			// The per-stratum insert queries run after the cleaning. Each one recreates the
			// Stratum rows for its stratum.
			sql.Append(_strataQueries);
			sql.AppendLine();

			// The counter and strata-state procedures run only after all Stratum rows have been
			// rebuilt, because they read from them.
			sql.Append(GetRecomputeDependentSP(_forImportationWave,allowAdvancedParameters));
			sql.AppendLine();
            if (allowAdvancedParameters)
            sql.AppendFormat(CST_SQL_TRACE, "END");

            // The temp table was created only for waves, so it is dropped only for waves.
            if (_forImportationWave)
			{
				sql.AppendLine();
				sql.AppendFormat("DROP TABLE #PrecompiledRespondent");
			}

			_dbClient.ExecuteQuery(sql.ToString());
		}


		/// <summary>
		/// Produces the same procedure name and parameter list as
		/// CreateRecomputeStrataGlobalStoredProc. The body, however, contains no DELETE FROM
		/// Stratum, because the supplied strata queries are expected to end each stratum with a
		/// MERGE that deletes stale rows itself.
		/// </summary>
		private void CreateRecomputeStrataGlobalStoredProc_SQL2008(VxDbClient _dbClient, string _strataQueries, bool _forImportationWave, bool allowAdvancedParameters)
		{
			StringBuilder sql = new StringBuilder();

			string spName = (_forImportationWave ? "sp_RecomputeStratumAndQuotasForImportWave" : "sp_RecomputeStratumAndQuotas");

			//remove and add the stored proc for the global
			_dbClient.ExecuteQuery(this.GenerateDropStoredProcStatement(spName));

			sql.AppendFormat(CST_SQL_SP_CREATESP, spName);

			sql.AppendFormat(CST_SQL_SP_PARAM, "@ProjectId", "int");

			sql.AppendFormat(bool.Parse((!(_forImportationWave|| allowAdvancedParameters)).ToString()) ? CST_SQL_SP_LASTPARAM : CST_SQL_SP_PARAM, "@UserId", "int");

			bool tempBool = bool.Parse((!allowAdvancedParameters).ToString());
			if (_forImportationWave)
				sql.AppendFormat(tempBool ? CST_SQL_SP_LASTPARAM : CST_SQL_SP_PARAM, "@ImportationWaveNo", "int");
            if (allowAdvancedParameters)
                sql.AppendFormat(CST_SQL_SP_PARAMWITHDEFAULT, "@DisableStratumCleaning", "bit", "0");
            if (allowAdvancedParameters)
                sql.AppendFormat(CST_SQL_SP_PARAMWITHDEFAULT, "@QuotaId", "int", "null");
            if (allowAdvancedParameters)
                sql.AppendFormat(CST_SQL_SP_LASTPARAMWITHDEFAULT, "@Trace", "bit", "0");
			
			sql.AppendFormat(CST_SQL_SP_AS);
			sql.AppendLine("SET NOCOUNT ON");
			sql.AppendLine();
			if (_forImportationWave)
			{
				sql.AppendLine("CREATE TABLE #PrecompiledRespondent");
				sql.AppendLine("(ResRespondent varchar(10) PRIMARY KEY, ResCallCount int)");
				sql.AppendLine("INSERT INTO #PrecompiledRespondent");
				sql.AppendLine("SELECT ResRespondent, ResCallCount FROM Respondent WITH(nolock) WHERE ResWaveImportNo = @ImportationWaveNo");
				sql.AppendLine();
			}

			// Nothing is deleted before the strata queries here. Each stratum's merge removes the
			// rows of its own quota that are no longer produced.
			sql.Append(_strataQueries);
			sql.AppendLine();

            sql.Append(GetRecomputeDependentSP(_forImportationWave,allowAdvancedParameters));
			sql.AppendLine();
            if (allowAdvancedParameters)
                sql.AppendFormat(CST_SQL_TRACE, "END");

            if (_forImportationWave)
			{
				sql.AppendLine();
				sql.AppendFormat("DROP TABLE #PrecompiledRespondent");
			}

			_dbClient.ExecuteQuery(sql.ToString());
		}

		private string GetRecomputeDependentSP(bool _forImportationWave,bool allowAdvancedParameters)
		{
			StringBuilder sb = new StringBuilder();
            if (allowAdvancedParameters)
            sb.AppendLine("IF @QuotaId is null");
            if (allowAdvancedParameters)
                sb.AppendLine("BEGIN");
            if (allowAdvancedParameters)
                sb.AppendFormat(CST_SQL_TRACE, "Start sp_RecomputeQuotaCounters");
            // The third argument is the wave number inside a wave procedure and NULL otherwise,
            // because @ImportationWaveNo is declared only in the wave variant.
            sb.AppendLine("  EXEC sp_RecomputeQuotaCounters @ProjectId, @UserId, " + (_forImportationWave ? "@ImportationWaveNo" : "NULL"));
			sb.AppendLine();
            if (allowAdvancedParameters)
                sb.AppendFormat(CST_SQL_TRACE, "Start sp_UpdateStrataState");
            sb.AppendLine("  EXEC sp_UpdateStrataState @ProjectId, @UserId");
			sb.AppendLine();
            if (allowAdvancedParameters)
                sb.AppendFormat(CST_SQL_TRACE, "Start sp_QuotasReindex");
            sb.AppendLine("  EXEC sp_QuotasReindex @ProjectId,@UserId");
			sb.AppendLine();
            if (allowAdvancedParameters)
                sb.AppendFormat(CST_SQL_TRACE, "Start sp_ResetBufferNew");
            sb.AppendLine("  EXEC sp_ResetBufferNew");
            if (allowAdvancedParameters)
                sb.AppendLine("END");
            return sb.ToString();
		}

		/// <summary>
		/// Strata locking stored proc
		/// </summary>
		private void CreateRecomputeStrataRespondentStoredProc(VxDbClient _dbClient, string _strataQueries)
		{
			// Generates sp_RecomputeStratumAndQuotasRespondent. It recomputes the strata of one
			// respondent and then moves that respondent's counts from the old strata to the new
			// ones. @ExternalCompletion defaults to 0, and RecomputeQuotas does not pass it.
			_dbClient.ExecuteQuery(this.GenerateDropStoredProcStatement("sp_RecomputeStratumAndQuotasRespondent"));

			StringBuilder sql = new StringBuilder();

			sql.AppendLine("CREATE PROCEDURE dbo.sp_RecomputeStratumAndQuotasRespondent ");
			sql.AppendLine("     @projectId int, ");
			sql.AppendLine("     @userId int,  ");
			sql.AppendLine("     @ResRespondent varchar(10), ");
			sql.AppendLine("     @ExternalCompletion bit =0  ");
			sql.AppendLine("AS ");
			sql.AppendLine();
			sql.AppendLine("--Create a backup of the stratums definition for this respondent.");
			sql.AppendLine("--This backup will be use later to increment or decrement quotas.");
			// The old quota memberships and increments are saved before the delete. This is the
			// only remaining record of what must be subtracted after the new strata are inserted.
			sql.AppendLine("SELECT StrQuotaId, IncrementValue INTO #StratumRespondentBackup FROM Stratum WHERE StrRespondent = @ResRespondent");
			sql.AppendLine("--We need to delete existing strata make sure the counters computed to the new state only");
			sql.AppendLine("DELETE Stratum where StrRespondent = @ResRespondent");
			sql.AppendLine();

			sql.Append(_strataQueries);
			sql.AppendLine();

			sql.AppendLine("--We decrement/increment the frequencies only if the respondent was completed on this database. ");
			sql.AppendLine("DECLARE @IsCompleted bit ");
			sql.AppendLine("DECLARE @isUnused bit ");
			// A respondent with ResCall = 0 counts as unused. If the respondent row does not
			// exist, both variables stay NULL and neither block below runs.
			sql.AppendLine("SELECT @IsCompleted = ResCompleted, @isUnused = CASE WHEN ResCall = 0 THEN 1 ELSE 0 END FROM Respondent WHERE ResRespondent = @ResRespondent ");

			// Counters are adjusted only for a completed respondent when the completion was not
			// external.
			sql.AppendLine("IF @IsCompleted=1 AND @ExternalCompletion=0 ");
            sql.AppendLine("BEGIN ");

			sql.AppendLine("  --Decrement Global Quota ");
			// Global quota rows have QtStratum = 0 and are reduced by exactly 1 per respondent.
			// Stratum quotas are reduced by each saved IncrementValue. For example, a respondent
			// previously counted in quota 5 with increment 2 lowers that quota's QtFrequence by 2.
			sql.AppendLine("  UPDATE Quota SET QtFrequence = QtFrequence - 1 WHERE QtStratum = 0 ");
			sql.AppendLine();

			sql.AppendLine("  --Decrement stratum Quota using table #StratumRespondentBackup ");
			sql.AppendLine("  UPDATE Quota ");
			sql.AppendLine("  SET QtFrequence = QtFrequence - IncrementValue ");
			sql.AppendLine("  FROM Quota inner join #StratumRespondentBackup on QtQuotaID = StrQuotaID ");
			sql.AppendLine();

			sql.AppendLine("  --Decrement stratum QuotaAgent using table #StratumRespondentBackup ");
			sql.AppendLine("  UPDATE QuotasAgent");
			sql.AppendLine("  SET Frequency = Frequency - IncrementValue");
			sql.AppendLine("  FROM QuotasAgent inner join #StratumRespondentBackup on QuotaId = StrQuotaID ");
			sql.AppendLine("  WHERE AgentId=@userId ");
			sql.AppendLine();

			sql.AppendLine("  --Increment stratum Quota & GlobalQuota & QuotaAgent using table Stratum ( as usual )");
			sql.AppendLine("  --also takes care of closing strata and blocking respondents");
			// After the old counts have been subtracted, the new Stratum rows are handed to
			// sp_RespondentIncDecQuota with mode 1, followed by Sp_respondentconnectquotas with
			// mode 2, as the inline SQL comments describe.
			sql.AppendLine("  EXEC sp_RespondentIncDecQuota @projectId, @userId, @ResRespondent, 1 /*CONNECT*/");
			sql.AppendLine("  EXEC Sp_respondentconnectquotas @projectId,@ResRespondent,2 /*Decrement online counters that were incremented by the [VX_TR_Stratum] trigger*/");
			sql.AppendLine("END");

			// The unused count moves from the old quotas to the new ones. A NULL IncrementValue
			// counts as 1 in both directions.
			sql.AppendLine("IF @IsUnused=1");
			sql.AppendLine("BEGIN ");
			sql.AppendLine("  UPDATE Quota ");
			sql.AppendLine("  SET QtUnused = QtUnused - COALESCE(IncrementValue,1) ");
			sql.AppendLine("  FROM Quota inner join #StratumRespondentBackup on QtQuotaID = StrQuotaID ");
			sql.AppendLine("  UPDATE Quota ");
			sql.AppendLine("  SET QtUnused = QtUnused + COALESCE(IncrementValue,1) ");
			sql.AppendLine("  FROM Quota inner join Stratum on QtQuotaID = StrQuotaID ");
			sql.AppendLine("  WHERE StrRespondent = @ResRespondent ");
			sql.AppendLine("END");

			sql.AppendLine();
			sql.AppendLine("--SQL for blocking respondent. Not covered above if stratum already closed of respondent not completed.");
	        // The flag is set when any of the respondent's new strata belongs to a quota with
	        // QtStatus 2, and cleared otherwise. The ResBlocked conditions skip rows whose flag
	        // already has the target value.
	        sql.AppendLine("IF EXISTS(SELECT 1 FROM Stratum inner join Quota on StrQuotaId = QtQuotaId WHERE StrRespondent=@ResRespondent and QtStatus=2)");
	        sql.AppendLine("  UPDATE Respondent SET ResBlocked = 1 WHERE ResRespondent = @ResRespondent and ResBlocked = 0");
	        sql.AppendLine("ELSE");
			sql.AppendLine("  UPDATE Respondent SET ResBlocked = 0 WHERE ResRespondent = @ResRespondent and ResBlocked = 1");

	        sql.AppendLine("--Delete the temporary table");
			sql.AppendLine("DROP TABLE #StratumRespondentBackup");

			_dbClient.ExecuteQuery(sql.ToString());
		}
		/// <summary>
		/// This is the set-based form of the respondent procedure. Ids arrive in a
		/// RespondentsIdList table-valued parameter. Every subtraction is summed per quota over the
		/// affected respondents instead of being applied once per row.
		/// </summary>
		private void CreateRecomputeStrataRespondentIdListStoredProc(VxDbClient dbClient, string strataQueries)
		{
			dbClient.ExecuteQuery(this.GenerateDropStoredProcStatement("sp_RecomputeStratumAndQuotasRespondentIdList"));

			StringBuilder sql = new StringBuilder();

			sql.AppendLine("CREATE PROCEDURE dbo.sp_RecomputeStratumAndQuotasRespondentIdList");
			sql.AppendLine("     @respondentIds AS [dbo].[RespondentsIdList] READONLY,");
			sql.AppendLine("     @projectId int,");
			sql.AppendLine("     @userId int,");
			sql.AppendLine("     @ExternalCompletion bit =0  ");
			sql.AppendLine("AS ");
			sql.AppendLine();
			// Only ids that match an existing Respondent row enter #PrecompiledRespondent. Unknown
			// ids are therefore ignored by every later step.
			sql.AppendLine("CREATE TABLE #PrecompiledRespondent");
			sql.AppendLine("(PcResRespondent varchar(10) PRIMARY KEY, PcResCompleted bit, PcResCall bit)");
			sql.AppendLine();
			sql.AppendLine("INSERT INTO #PrecompiledRespondent");
			sql.AppendLine("SELECT ResRespondent, ResCompleted, ResCall");
			sql.AppendLine("FROM Respondent WITH(NOLOCK)");
			sql.AppendLine("INNER JOIN @respondentIds ri ON ri.Id = Respondent.ResRespondent");
			sql.AppendLine("-- Create a backup of the stratums definition for these respondent.");
			sql.AppendLine("-- This backup will be used later to increment or decrement quotas.");
			sql.AppendLine("SELECT StrQuotaId, IncrementValue, StrRespondent INTO #StratumRespondentBackup FROM Stratum");
			sql.AppendLine("INNER JOIN #PrecompiledRespondent ON PcResRespondent = StrRespondent");
			sql.AppendLine("-- We need to delete existing strata make sure the counters computed to the new state only");
			sql.AppendLine("DELETE Stratum WHERE StrRespondent IN (SELECT PcResRespondent FROM #PrecompiledRespondent)");
			sql.AppendLine();

			sql.Append(strataQueries);
			sql.AppendLine();

			sql.AppendLine("-- We decrement/increment the frequencies only if the respondent was completed on this database. ");
			sql.AppendLine("DECLARE @IsCompleted int");
			sql.AppendLine("DECLARE @isUnused int");
			// The variables hold counts rather than flags, hence int. If no id matched, SUM
			// returns NULL, the tests "> 0" are not true, and no counter is touched.
			sql.AppendLine("SELECT @IsCompleted = SUM(CASE WHEN PcResCompleted = 1 THEN 1 ELSE 0 END),");
			sql.AppendLine("@IsUnused = SUM(CASE WHEN PcResCall = 0 THEN 1 ELSE 0 END)");
			sql.AppendLine("FROM #PrecompiledRespondent");
			sql.AppendLine();
			sql.AppendLine("IF @IsCompleted > 0 AND @ExternalCompletion = 0");
			sql.AppendLine("BEGIN ");
			sql.AppendLine("  -- Decrement Global Quota");
			// The global quota is reduced by the number of completed respondents. For example,
			// with three ids of which two are completed, it is reduced by 2. Each stratum quota is
			// reduced by the summed IncrementValue of its completed members.
			sql.AppendLine("  UPDATE Quota SET QtFrequence = QtFrequence - @IsCompleted WHERE QtStratum = 0");
			sql.AppendLine();
			sql.AppendLine("  -- Decrement stratum Quota using table #StratumRespondentBackup");
			sql.AppendLine("  UPDATE Quota ");
			sql.AppendLine("  SET QtFrequence = QtFrequence - StrFrequence");
			sql.AppendLine("  FROM Quota");
			sql.AppendLine("  INNER JOIN (");
			sql.AppendLine("    SELECT StrQuotaId, SUM(IncrementValue) AS StrFrequence");
			sql.AppendLine("    FROM #StratumRespondentBackup");
			sql.AppendLine("    INNER JOIN #PrecompiledRespondent ON PcResRespondent = StrRespondent");
			sql.AppendLine("    WHERE PcResCompleted = 1");
			sql.AppendLine("    GROUP BY StrQuotaId");
			sql.AppendLine("  ) AS s ");
			sql.AppendLine("  ON QtQuotaID = StrQuotaId");
			sql.AppendLine();
			sql.AppendLine("  -- Decrement stratum QuotasAgent using table #StratumRespondentBackup");
			sql.AppendLine("  UPDATE QuotasAgent");
			sql.AppendLine("  SET Frequency = Frequency - StrFrequence");
			sql.AppendLine("  FROM QuotasAgent");
			sql.AppendLine("  INNER JOIN (");
			sql.AppendLine("    SELECT StrQuotaId, SUM(IncrementValue) AS StrFrequence");
			sql.AppendLine("    FROM #StratumRespondentBackup");
			sql.AppendLine("    INNER JOIN #PrecompiledRespondent ON PcResRespondent = StrRespondent");
			sql.AppendLine("    WHERE PcResCompleted = 1");
			sql.AppendLine("    GROUP BY StrQuotaId");
			sql.AppendLine("  ) AS s ");
			sql.AppendLine("  ON QuotaId = StrQuotaId");
			sql.AppendLine("  WHERE AgentId = @userId");
            sql.AppendLine();
			sql.AppendLine("  -- Pass Ids to other queries  ");
			// The completed ids are copied into a new table variable so that the list-based
			// increment and connect procedures receive only completed respondents.
			sql.AppendLine("  DECLARE @completedIds AS [dbo].[RespondentsIdList]");
			sql.AppendLine("  INSERT INTO @completedIds");
			sql.AppendLine("  SELECT PcResRespondent FROM #PrecompiledRespondent WHERE PcResCompleted = 1");
			sql.AppendLine("  EXEC [dbo].[sp_RespondentIncDecQuotaIdList] @projectId, @userId, @completedIds, 1 /*CONNECT*/");
			sql.AppendLine("  EXEC [dbo].[sp_RespondentConnectQuotasIdList] @projectId, @completedIds, 2 /*Decrement online counters that were incremented by the [VX_TR_Stratum] trigger*/");
			sql.AppendLine("END");
			sql.AppendLine();
			// Unused respondents are handled the same way as in the single-respondent procedure,
			// but summed per quota. Old-strata sums are subtracted and new-strata sums are added.
			sql.AppendLine("IF @IsUnused > 0");
			sql.AppendLine("BEGIN ");
			sql.AppendLine("  UPDATE Quota ");
			sql.AppendLine("  SET QtUnused = QtUnused - StrFrequence");
			sql.AppendLine("  FROM Quota");
			sql.AppendLine("  INNER JOIN (");
			sql.AppendLine("    SELECT StrQuotaId, SUM(IncrementValue) AS StrFrequence");
			sql.AppendLine("    FROM #StratumRespondentBackup");
			sql.AppendLine("    INNER JOIN #PrecompiledRespondent ON PcResRespondent = StrRespondent");
			sql.AppendLine("    WHERE PcResCall = 0");
			sql.AppendLine("    GROUP BY StrQuotaId");
			sql.AppendLine("  ) AS s ");
			sql.AppendLine("  ON QtQuotaID = StrQuotaId");
			sql.AppendLine();
			sql.AppendLine("  UPDATE Quota ");
			sql.AppendLine("  SET QtUnused = QtUnused + StrFrequence");
			sql.AppendLine("  FROM Quota");
			sql.AppendLine("  INNER JOIN (");
			sql.AppendLine("    SELECT StrQuotaId, SUM(IncrementValue) AS StrFrequence");
			sql.AppendLine("    FROM Stratum");
			sql.AppendLine("    INNER JOIN #PrecompiledRespondent ON PcResRespondent = StrRespondent");
			sql.AppendLine("    WHERE PcResCall = 0");
			sql.AppendLine("    GROUP BY StrQuotaId");
			sql.AppendLine("  ) AS s ");
			sql.AppendLine("  ON QtQuotaID = StrQuotaId");
			sql.AppendLine("END");
			sql.AppendLine();
			sql.AppendLine("--SQL for blocking respondent. Not covered above if stratum already closed of respondent not completed.");
			// These are the respondents whose new strata include a quota with QtStatus 2. They are
			// blocked, and the remaining respondents in the list that are currently blocked are
			// unblocked through the LEFT JOIN ... IS NULL anti-join.
			sql.AppendLine("SELECT DISTINCT(StrRespondent) INTO #AlreadyClosed");
			sql.AppendLine("FROM #PrecompiledRespondent pr");
			sql.AppendLine("INNER JOIN Stratum ON PcResRespondent = StrRespondent");
			sql.AppendLine("INNER JOIN Quota on StrQuotaId = QtQuotaId");
			sql.AppendLine("WHERE QtStatus = 2");
			sql.AppendLine();
			sql.AppendLine("UPDATE Respondent SET ResBlocked = 1 WHERE ResBlocked = 0 AND ResRespondent IN (SELECT StrRespondent FROM #AlreadyClosed)");
			sql.AppendLine("UPDATE Respondent SET ResBlocked = 0 WHERE ResBlocked = 1 AND ResRespondent IN (");
			sql.AppendLine("  SELECT pr.PcResRespondent");
			sql.AppendLine("  FROM #PrecompiledRespondent pr");
			sql.AppendLine("  LEFT JOIN #AlreadyClosed ac ON ac.StrRespondent = pr.PcResRespondent");
			sql.AppendLine("  WHERE ac.StrRespondent IS NULL");
			sql.AppendLine(")");

			sql.AppendLine();
			sql.AppendLine("-- Delete the temporary table");
			sql.AppendLine("DROP TABLE #AlreadyClosed");
			sql.AppendLine("DROP TABLE #StratumRespondentBackup");
			sql.AppendLine("DROP TABLE #PrecompiledRespondent");
			dbClient.ExecuteQuery(sql.ToString());
		}
		/// <summary>
		/// Create the necessary procedures for the quotas calculation once for the project
		/// </summary>
		private void CreateStoredProcedures(ref string _intelligentStrataQuery, ref string _parsingErrors)
		{
			// The major version is the text before the first dot of
			// SERVERPROPERTY('productversion'). If that segment is not numeric, TryParse leaves
			// majorVersion at 0.
			var version = ((string)BaseBusinessClass.CreateProjectDbClient(this.projectId).RetrieveScalar("SELECT SERVERPROPERTY('productversion')")).Split('.');
			int majorVersion = 0;
			if (version.Any())
			{
				int.TryParse(version[0], out majorVersion);
			}
			if (majorVersion < 10)
			{
				CreateStoredProcedures_Sql2000(ref _intelligentStrataQuery, ref _parsingErrors);
			}
			else
			{
				CreateStoredProcedures_Sql2000(ref _intelligentStrataQuery, ref _parsingErrors);
			}
		}

		/// <summary>
		/// Reads every stratum quota, parses its criterion, and appends a commented query block per
		/// stratum to separate builders for each procedure scope. It then drops and recreates the
		/// global, wave, respondent and respondent-list procedures from the builders' contents.
		/// Parsing failures are collected in _parsingErrors instead of stopping the loop.
		/// </summary>
		private void CreateStoredProcedures_Sql2000(ref string _intelligentStrataQuery, ref string _parsingErrors)
		{
			VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(this.projectId);
			EquationParser parser = new EquationParser(this.questionnaire);

			StringBuilder strataQuery = new StringBuilder();
			StringBuilder respondentStrataQuery = new StringBuilder();
			StringBuilder respondentIdListStrataQuery = new StringBuilder();
			StringBuilder iwaveStrataQuery = new StringBuilder();
			StringBuilder intStrataQuery = new StringBuilder();

			// Build Main Strata Query Generator
			RespondentFilterGenerator strataGen = new RespondentFilterGenerator();
			strataGen.OnResolveRangeValues += new ResolveRangeValuesDelegate(parser.ResolveRangeValues);
			strataGen.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(parser.ResolveQuestionChoices);

			// Build Iwave Strata Query Generator
			RespondentFilterGenerator2 strataGen2 = new RespondentFilterGenerator2();
			strataGen2.OnResolveRangeValues += new ResolveRangeValuesDelegate(parser.ResolveRangeValues);
			strataGen2.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(parser.ResolveQuestionChoices);

			// Only rows with qtStratum > 0 are strata. The global quota rows with 0 have no
			// criterion to evaluate.
			DataSet dsStrata = dbClient.ExecuteQuery("SELECT qtStratum, qtCriterion, projectId, qtQuotaId, IncrementQuestion FROM dbo.Quota WHERE qtStratum > 0 ORDER BY projectId");

			// When a recompute follows, progress is counted against twice the stratum number.
			// Generation therefore reaches at most 50 percent through DoQuotaCalculationProgress.
			int strataCount = dsStrata.Tables[0].Rows.Count;

			// Progress infos
			int totalStrataCount = (this.doRecomputeQuotas ? strataCount * 2 : strataCount);

			for (int i = 0; i < strataCount; i++)
			{
				DataRow stratum = dsStrata.Tables[0].Rows[i];

				string criterion = stratum["QtCriterion"].ToString();
				int stratumId = (int)stratum["QtStratum"];
				int quotaId = (int)stratum["QtQuotaId"];
				string iq = stratum["IncrementQuestion"].ToString();

				// The same parser instance is reused for each stratum. HasError and
				// ParsingErrorMessage are read right after this call and describe only the current
				// criterion.
				ParsingResult result = parser.ParseEquation(criterion);

				// Generate strata queries
				if (!parser.HasError)
				{
					// A result with errors, but no parser error, is skipped without a message.
					// Progress is still advanced for it.
					if (result.Errors.Count == 0)
					{
						// The increment question is included in the label only when it is not
						// blank.
						string comments = (string.IsNullOrWhiteSpace(iq) ? string.Format(CST_RECOMPSP_STRATUMCOMMENT, quotaId, stratumId, ToSingleLineComment(criterion)) : string.Format(CST_RECOMPSP_STRATUMCOMMENT_INCREMENT, quotaId, stratumId, ToSingleLineComment(criterion), ToSingleLineComment(iq)));

						// This insert query for the whole project is used in two places: the
						// global procedure body and, for strata listed in
						// stratumsIdsForIntelligentRecompute, the separate batch.
						string special_id = strataGen.BuildStrataWithInsertFromTempQuery(string.Empty, result, stratumId, quotaId, iq) + " ";

						strataQuery.AppendLine(comments);
						strataQuery.AppendLine(special_id);
						strataQuery.AppendLine();

						// Respondent base recompute
						string strat = strataGen.buildStrataQuerySingleRespondentWithInsertFromTempQuery(string.Empty, result, stratumId, "@ResRespondent", quotaId, iq);
						// The generator quotes the respondent value as a literal. Removing the
						// quotes turns "= '@ResRespondent'" into "= @ResRespondent", a reference
						// to the procedure parameter.
						strat = strat.Replace("'@ResRespondent'", "@ResRespondent") + " ";

						respondentStrataQuery.AppendLine(comments);
						respondentStrataQuery.AppendLine(strat);
						respondentStrataQuery.AppendLine();


						// RespondentIdList recompute
						string strat2 = strataGen.BuildStrataQueryPrecompiledRespondentWithInsertFromTempQuery(string.Empty, result, stratumId, quotaId, iq);

						// The list-based query is built by
						// BuildStrataQueryPrecompiledRespondentWithInsertFromTempQuery, and
						// CreateRecomputeStrataRespondentIdListStoredProc creates
						// #PrecompiledRespondent before embedding it.
						respondentIdListStrataQuery.AppendLine(comments);
						respondentIdListStrataQuery.AppendLine(strat2);
						respondentIdListStrataQuery.AppendLine();

						// I-Wave
						string strat3 = strataGen2.buildStrataQueryForImportationWave(string.Empty, result, stratumId, quotaId, iq) + " ";

						iwaveStrataQuery.AppendLine(comments);
						iwaveStrataQuery.AppendLine(strat3);
						iwaveStrataQuery.AppendLine();

						// For Interviewer CAPI
						string strat4 = strataGen.buildStrataQuerySingleInterviewer(string.Empty, result, stratumId, quotaId, true, iq);

						intStrataQuery.AppendLine(comments);
						intStrataQuery.AppendLine(strat4);
						intStrataQuery.AppendLine();
						// For a listed stratum, the batch first deletes that stratum's rows and
						// then re-inserts them. For example, stratum 7 adds "DELETE Stratum WHERE
						// StrStratum=7 " followed by its insert query. RecomputeQuotas runs this
						// batch instead of the full procedure.
						if (this.stratumsIdsForIntelligentRecompute != null && this.stratumsIdsForIntelligentRecompute.Contains(stratumId))
						{
							_intelligentStrataQuery += string.Format("DELETE Stratum WHERE StrStratum={0} {1} ", stratumId, special_id);
						}
					}

					// The argument is the 1-based position in the row list, so skipped strata
					// still move the bar forward.
					DoQuotaCalculationProgress(i + 1, totalStrataCount);
				}
				else
				{
					// The message tokens between ## are kept as they are, and each error ends with
					// "\n". TaskProcess throws the accumulated text after releasing the lock.
					_parsingErrors += "##Global_Strata## : " + stratumId + " ##Global_IsInvalid##. ##Global_Details## : " + parser.ParsingErrorMessage + "\n";
				}

			}

			// Create or Replace the recompute strata stored proc for global strata
			CreateRecomputeStrataGlobalStoredProc(dbClient, strataQuery.ToString(), false,false);
			// The wave procedure is always generated with advanced parameters, while the plain
			// global one is generated without them.
			CreateRecomputeStrataGlobalStoredProc(dbClient, iwaveStrataQuery.ToString(), true, true);
			CreateRecomputeStrataRespondentStoredProc(dbClient, respondentStrataQuery.ToString());
			CreateRecomputeStrataRespondentIdListStoredProc(dbClient, respondentIdListStrataQuery.ToString());
		}

		//Sql Server 2008
		private void CreateStoredProcedures_Sql2008(ref string _intelligentStrataQuery, ref string _parsingErrors)
		{
			// Mirrors the generation loop above, but the global and wave bodies fill a table
			// variable per stratum and MERGE it into Stratum. The respondent body collects every
			// stratum into #TempStratum and merges once at the end. The wave procedure is still
			// built by the non-SQL2008 global builder, so its usual DELETE of the wave's Stratum
			// rows is emitted as well.
			VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(this.projectId);
			EquationParser parser = new EquationParser(this.questionnaire);

			StringBuilder strataQuery = new StringBuilder();
			StringBuilder respondentStrataQuery = new StringBuilder();
			StringBuilder respondentIdListStrataQuery = new StringBuilder();
			StringBuilder iwaveStrataQuery = new StringBuilder();
			StringBuilder intStrataQuery = new StringBuilder();

			// Build Main Strata Query Generator
			RespondentFilterGenerator strataGen = new RespondentFilterGenerator();
			strataGen.OnResolveRangeValues += new ResolveRangeValuesDelegate(parser.ResolveRangeValues);
			strataGen.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(parser.ResolveQuestionChoices);

			// Build Iwave Strata Query Generator
			RespondentFilterGenerator2 strataGen2 = new RespondentFilterGenerator2();
			strataGen2.OnResolveRangeValues += new ResolveRangeValuesDelegate(parser.ResolveRangeValues);
			strataGen2.OnResolveQuestionChoices += new ResolveQuestionChoicesDelegate(parser.ResolveQuestionChoices);

			DataSet dsStrata = dbClient.ExecuteQuery("SELECT qtStratum, qtCriterion, projectId, qtQuotaId, IncrementQuestion FROM dbo.Quota WHERE qtStratum > 0 ORDER BY projectId");

			int strataCount = dsStrata.Tables[0].Rows.Count;

			// Progress infos
			int totalStrataCount = (this.doRecomputeQuotas ? strataCount * 2 : strataCount);

			// Each declaration is placed once at the head of its body, before any stratum block
			// that uses it.
			strataQuery.AppendLine(MERGE_TEMP_TABLE);
			iwaveStrataQuery.AppendLine(MERGE_TEMP_TABLE);
			respondentStrataQuery.AppendLine(TEMP_STRATUM_TBL);

			for (int i = 0; i < strataCount; i++)
			{
				DataRow stratum = dsStrata.Tables[0].Rows[i];

				string criterion = stratum["QtCriterion"].ToString();
				int stratumId = (int)stratum["QtStratum"];
				int quotaId = (int)stratum["QtQuotaId"];
				string iq = stratum["IncrementQuestion"].ToString();

				ParsingResult result = parser.ParseEquation(criterion);

				// Generate strata queries
				if (!parser.HasError)
				{
					if (result.Errors.Count == 0)
					{
						string comments = (string.IsNullOrWhiteSpace(iq) ? string.Format(CST_RECOMPSP_STRATUMCOMMENT, quotaId, stratumId, ToSingleLineComment(criterion)) : string.Format(CST_RECOMPSP_STRATUMCOMMENT_INCREMENT, quotaId, stratumId, ToSingleLineComment(criterion), ToSingleLineComment(iq)));

						string special_id = strataGen.buildStrataQuery_SQL2008(result, stratumId, quotaId, iq) + " ";

						strataQuery.AppendLine(comments);
						// The table variable is emptied before each stratum. Without this step,
						// the previous stratum's respondents would be merged into the next quota.
						strataQuery.AppendLine("delete @TempStratum;");
						strataQuery.AppendLine(special_id);
						strataQuery.AppendLine();
						// The quota and stratum ids are substituted into {0} and {1} of the merge
						// template for this block.
						strataQuery.AppendLine(string.Format(GLOBAL_STRATA_MERGE_CMD, quotaId, stratumId));

						// Respondent base recompute
						string strat = strataGen.buildStrataQuerySingleRespondent_SQL2008(string.Empty, result, stratumId, "@ResRespondent", quotaId, iq);
						strat = strat.Replace("'@ResRespondent'", "@ResRespondent") + " ";

						respondentStrataQuery.AppendLine(comments);
						respondentStrataQuery.AppendLine(strat);
						respondentStrataQuery.AppendLine();


						// RespondentIdList recompute
						string strat2 = strataGen.BuildStrataQueryPrecompiledRespondentWithInsertFromTempQuery(string.Empty, result, stratumId, quotaId, iq);

						respondentIdListStrataQuery.AppendLine(comments);
						respondentIdListStrataQuery.AppendLine(strat2);
						respondentIdListStrataQuery.AppendLine();


						// I-Wave
						string strat3 = strataGen2.buildStrataQueryForImportationWave_SQL2008(string.Empty, result, stratumId, quotaId, iq) + " ";

						iwaveStrataQuery.AppendLine(comments);
						iwaveStrataQuery.AppendLine("delete @TempStratum;");
						iwaveStrataQuery.AppendLine(strat3);
						iwaveStrataQuery.AppendLine();
						// The wave merge template inserts and updates rows but never deletes them.
						iwaveStrataQuery.AppendLine(string.Format(IWAVE_STRATA_MERGE_CMD, quotaId, stratumId));


						// For Interviewer CAPI
						string strat4 = strataGen.buildStrataQuerySingleInterviewer(string.Empty, result, stratumId, quotaId, true, iq);

						intStrataQuery.AppendLine(comments);
						intStrataQuery.AppendLine(strat4);
						intStrataQuery.AppendLine();
						if (this.stratumsIdsForIntelligentRecompute != null && this.stratumsIdsForIntelligentRecompute.Contains(stratumId))
						{
							_intelligentStrataQuery += string.Format("DELETE Stratum WHERE StrStratum={0} {1} ", stratumId, special_id);
						}
					}

					DoQuotaCalculationProgress(i + 1, totalStrataCount);
				}
				else
				{
					_parsingErrors += "##Global_Strata## : " + stratumId + " ##Global_IsInvalid##. ##Global_Details## : " + parser.ParsingErrorMessage + "\n";
				}

			}
			// A single merge after the loop applies the rows of all strata for the respondent, and
			// the temp table is then dropped inside the same procedure body.
			respondentStrataQuery.AppendLine(RESP_STRATA_MERGE_CMD);
			respondentStrataQuery.AppendLine("--Drop TempStratum");
			respondentStrataQuery.AppendLine("DROP TABLE #TempStratum");

			// Create or Replace the recompute strata stored proc for global strata
			CreateRecomputeStrataGlobalStoredProc_SQL2008(dbClient, strataQuery.ToString(), false, false);
			CreateRecomputeStrataGlobalStoredProc(dbClient, iwaveStrataQuery.ToString(), true, true);
			CreateRecomputeStrataRespondentStoredProc(dbClient, respondentStrataQuery.ToString());
			CreateRecomputeStrataRespondentIdListStoredProc(dbClient, respondentIdListStrataQuery.ToString());
		}
        /// <summary>
        /// This map is shared by every task in the process and keyed by project id. A value of
        /// false marks a registered run. A value of true marks that one regenerating task is
        /// already waiting behind that run.
        /// </summary>
        static ConcurrentDictionary<int, bool> pendingCalculations = new ConcurrentDictionary<int, bool>();

        /// <summary>
        /// Queues or skips the task according to pendingCalculations, then takes the project's
        /// SqlAppLock. It then regenerates the procedures if needed and recomputes quotas, retrying
        /// once after regenerating when the SQL error number is 2812. The key is removed in the
        /// outer finally only for tasks that registered it, because every early return happens
        /// before the try.
        /// </summary>
        protected override void TaskProcess()
		{
            // If calculations are pending wait until they finished before starting this one
            if (QuotaCalculationTask.pendingCalculations.ContainsKey(this.ProjectId))
            {
                // Only the first regenerating task waits. For example, A is running with value
                // false. B, which regenerates, sets the value to true and polls every 100 ms. C
                // then finds true and returns. When A removes the key, B stops waiting and
                // registers itself.
                if (this.doGenerateStoredProc && (!QuotaCalculationTask.pendingCalculations[this.ProjectId]))
                {
                    QuotaCalculationTask.pendingCalculations[this.ProjectId] = true;   // set the value to true for the first waiting task. the coming tasks will wait one after the other
                    while (QuotaCalculationTask.pendingCalculations.ContainsKey(this.ProjectId))
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
                else
                {
                    // A task that does not regenerate, or that arrives while a regenerating task
                    // is already waiting, ends without running.
                    return;	// Cancel the current calculation since it would be recomputed later
                }

            }
            // Register as the last calculation to run on this project.
            if (!QuotaCalculationTask.pendingCalculations.TryAdd(ProjectId, false))
            {
                // TryAdd fails if another task registered the project between the check and this
                // call. In that case this task gives up instead of running alongside it.
                return;
            }
            try
            {
                // Strata definition (need full rebuild)
                string intelligent_strata_query = "";

                string parsingErrors = string.Empty;

                // With a task thread, availability is polled without acquiring the lock until the
                // configured timeout. Without one, GetLock is called at once. In both cases a
                // failed GetLock throws QuotaCalculationAppLockException.
                SqlAppLock sqlLock = new SqlAppLock(this.projectId);
                if (this.taskThread != null)
                {
                    // Action done in background by the task manager, wait for end of other user-based operation, 
                    // unless they last too long and block the Task Manager queque
                    var stopWatch = Stopwatch.StartNew();
                    // QuotasSqlLockTimeout is read in seconds, with 120 used when it is not
                    // configured.
                    var maxWaitTime = new TimeSpan(0, 0, ((IConfiguration)ConfigService.Instance).GetInt("QuotasSqlLockTimeout", 120));

                    // Wait until the lock is available or timeout occurs. 
                    // (sqlLock.GetLock() is not designed to be probed, because it lock the DB even if waiting for it to free.)
                    do
                    {
                        // The loop also ends when the timeout elapses. GetLock below then makes
                        // one last attempt.
                        if (!sqlLock.IsLocked(false)) break;

                        System.Threading.Thread.Sleep(500);
                    } while (stopWatch.Elapsed < maxWaitTime);

                    // Either lock is now available or process timed out and throw exception to allow cleanup.
                    if (!sqlLock.GetLock())
                        throw new QuotaCalculationAppLockException("##Quota_ActiveSqlLock_InProcess##");
                }
                else
                {
                    // Active web operation, unless this operation will block all the service from doing other
                    // operations and time out everyone's activity
                    if (!sqlLock.GetLock())
                        throw new QuotaCalculationAppLockException("##Quota_ActiveSqlLock_InProcess##");
                }
                // Exceptions raised here are logged and not rethrown. The lock release and the
                // parsing-error check in finally run in every case.
                try
                {
                    // First : we generate the stored procedures
                    if (this.doGenerateStoredProc || QuotasCalculator.DoStoredProcIsEmpty(this.projectId, "sp_RecomputeStratumAndQuotasForImportWave")
                        || QuotasCalculator.DoStoredProcIsEmpty(this.projectId, "sp_RecomputeStratumAndQuotas")
                        || QuotasCalculator.DoStoredProcIsEmpty(this.projectId, "sp_RecomputeStratumAndQuotasCapiClient")
                        || QuotasCalculator.DoStoredProcIsEmpty(this.projectId, "sp_RecomputeStratumAndQuotasRespondentIdList")
                        )
                    {
                        this.progressLabel = "##BusinessProcess_GenerateQuotasCalculationStoredProcedures##";

                        // Progress is set to 33 before generation, and the generation loop then
                        // overwrites it per stratum.
                        this.progress = 33;

                        CreateStoredProcedures(ref intelligent_strata_query, ref parsingErrors);
                    }

                    if (this.doRecomputeQuotas)
                    {
                        try
                        {
                            // Second : we execute the computation
                            this.progressLabel = "##BusinessProcess_RecomputingQuotas##";

                            // Stored procedure generation progression should be counted as progress
                            if (!this.doGenerateStoredProc)
                                this.progress = 50;
                            else
                                this.progress = 66;

                            // The intelligent strata batch is empty unless generation ran in this
                            // task and found listed strata. An empty batch selects the full
                            // procedure call.
                            RecomputeQuotas(intelligent_strata_query);

                        }
                        catch (System.Data.SqlClient.SqlException sqlEx)
                        {
                            //Stored procedures are broken after a while for unknown reasons
                            if (sqlEx.Number == 2812)
                            {
                                // The procedures are regenerated and the recompute runs a second
                                // time. A failure on this retry propagates to the outer catch,
                                // where it is logged.
                                this.progress = 0;
                                CreateStoredProcedures(ref intelligent_strata_query, ref parsingErrors);
                                RecomputeQuotas(intelligent_strata_query);
                            }
                            else
                            {
                                throw sqlEx;
                            }
                        }
                    }

                    this.progress = 100.0;

                }
                catch (Exception ex)
                {
                    // A QuotaCalculationAppLockException thrown by the lock code is not caught
                    // here, because the lock is taken before this try.
                    BaseBusinessClass.LogException(ex);
                }
                finally
                {
                    // The lock is released before any parsing errors are thrown. The thrown
                    // Exception carries all collected messages in one string.
                    sqlLock.ReleaseLock(true);
                    if (!string.IsNullOrEmpty(parsingErrors))
                        throw new Exception(parsingErrors);
                }
            }
            finally
            {
                // The key is removed even after a failure, which lets a task polling in its wait
                // loop proceed.
                lock (QuotaCalculationTask.pendingCalculations)
                {
                    bool dummy;
                    QuotaCalculationTask.pendingCalculations.TryRemove(this.ProjectId, out dummy);
                }
            }
		}


		/// <summary>
		/// Chooses one of three recompute paths. A non-empty resrespondent runs the
		/// single-respondent procedure. A zero wave number runs the full project, or the
		/// intelligent batch when one is given. Any other wave number runs the wave procedure.
		/// Except in the respondent path, the recompute is bracketed by
		/// CallIntWebForQuotaTrackingStep1 and, when its result is non-empty,
		/// CallIntWebForQuotaTrackingStep2.
		/// </summary>
		protected void RecomputeQuotas(string _strataQuery)
		{
			VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(this.projectId);

			// @ExternalCompletion is not passed, so the procedure's default of 0 applies.
			if ((this.resrespondent != null) && (this.resrespondent.Length > 0))
			{
				dbClient.ExecuteStoredProc("sp_RecomputeStratumAndQuotasRespondent",
					new VxDbParameter(VxDbType.Integer, "@ProjectId", this.projectId),
					new VxDbParameter(VxDbType.Integer, "@UserId", this.userId),
					new VxDbParameter(VxDbType.VarChar, "@ResRespondent", this.resrespondent)
				);
				return;
			}

			// A wave number of 0 means no wave was given, so the whole project is recomputed.
			if (this.importationWaveNo == 0)
			{
				// An empty batch means no listed strata were regenerated, so the complete global
				// procedure is used. That procedure rebuilds all strata and calls the dependent
				// procedures.
				if (_strataQuery.Length == 0)
				{
					//Call Int WEB to Close the Online Active Interviwer if idle for too long
					string listOfSessionIdsClosed = CallIntWebForQuotaTrackingStep1(dbClient);

					dbClient.ExecuteStoredProc("sp_RecomputeStratumAndQuotas",
						new VxDbParameter(VxDbType.Integer, "@ProjectId", this.projectId),
						new VxDbParameter(VxDbType.Integer, "@UserId", this.userId)
					);

					//Call Int WEB to Close Idle Device if any
					if (!string.IsNullOrEmpty(listOfSessionIdsClosed))
					{
						CallIntWebForQuotaTrackingStep2(listOfSessionIdsClosed);
					}

				}
				else
				{
					// The batch is run as ad-hoc SQL, not inside the procedure, so the parameter
					// names are replaced textually with the numeric ids. Replace is case-sensitive
					// and matches only these exact spellings.
					_strataQuery = _strataQuery.Replace("@ProjectId", this.projectId.ToString());
					_strataQuery = _strataQuery.Replace("@UserId", this.userId.ToString());
					dbClient.ExecuteQuery(_strataQuery);
					//Call Int WEB to Close the Online Active Interviwer if idle for too long
					string listOfSessionIdsClosed = CallIntWebForQuotaTrackingStep1(dbClient);

					StringBuilder sql = new StringBuilder();
					// Only the counters are recomputed here, with two arguments. The wave argument
					// used by the generated procedures is left out.
					sql.Append("exec sp_RecomputeQuotaCounters @projectId,@userId\r\n");
					sql.Replace("@projectId", this.projectId.ToString());
					sql.Replace("@userId", this.userId.ToString());
					dbClient.ExecuteQuery(sql.ToString());

					//Call Int WEB to Close Idle Device if any
					if (!string.IsNullOrEmpty(listOfSessionIdsClosed))
					{
						CallIntWebForQuotaTrackingStep2(listOfSessionIdsClosed);
					}

					StringBuilder sb = new StringBuilder();
					sb.Append("\r\n");
					sb.Append("Declare @useQuotas bit\r\n");
					// The installation flag defaults to 0 when no row exists, which disables the
					// strata-state update.
					sb.Append("Set @UseQuotas = (Select top 1 insvalue From Installation Where INSSECTION='QUOTAS' and INSIDENT='QUOTASACTIFS')\r\n");
					sb.Append("if @UseQuotas is NULL Set @UseQuotas = 0\r\n");
					sb.Append("\r\n");
					sb.Append("if @UseQuotas = 1\r\n");
					sb.Append("begin\r\n");
					sb.Append("     Declare @NonClosedStrata int\r\n");
					sb.Append("     Select @NonClosedStrata = Count(QtStratum) from Quota\r\n");
					// sp_UpdateStrataState runs only when a stratum with a positive target has
					// reached or passed it and its QtStatus is not 2. sp_QuotasReindex runs in
					// every case.
					sb.Append("         where QtStratum>0 and QtQuota>0 and QtFrequence>=QtQuota and QTStatus<>2\r\n");
					sb.Append("\r\n");
					sb.Append("     if @NonClosedStrata > 0\r\n");
					sb.Append("     begin\r\n");
					sb.Append("          Exec sp_UpdateStrataState @projectId,@userId\r\n");
					sb.Append("     end\r\n");
					sb.Append("end\r\n");
					sb.Append("\r\n");
					sb.Append("Exec sp_QuotasReindex @projectId,@userId\r\n");
					sb.Replace("@projectId", this.projectId.ToString());
					sb.Replace("@userId", this.userId.ToString());
					dbClient.ExecuteQuery(sb.ToString());
				}
			}
			else
			{
				//Call Int WEB to Close the Online Active Interviwer if idle for too long
				string listOfSessionIdsClosed = CallIntWebForQuotaTrackingStep1(dbClient);



				// The wave procedure is called without its advanced parameters, so their defaults
				// apply: cleaning enabled, no single quota, and no trace.
				dbClient.ExecuteStoredProc("sp_RecomputeStratumAndQuotasForImportWave",
					new VxDbParameter(VxDbType.Integer, "@ProjectId", this.projectId),
					new VxDbParameter(VxDbType.Integer, "@UserId", this.userId),
					new VxDbParameter(VxDbType.Integer, "@ImportationWaveNo", this.importationWaveNo)
				);

				//Call Int WEB to Close Idle Device if any
				if (!string.IsNullOrEmpty(listOfSessionIdsClosed))
				{
					CallIntWebForQuotaTrackingStep2(listOfSessionIdsClosed);
				}
			}
		}


		/// <summary>
		/// Sets up a full-project or importation-wave recompute that reports progress through the
		/// callback. resrespondent is set to an empty string, so the respondent path is not taken.
		/// The procedures are regenerated only if TaskProcess finds one of them empty.
		/// </summary>
		public QuotaCalculationTask(ActiveBusinessTasks _owner, int _userId, int _projectId, DBQuestionnaire _questionnaire, int _importationWaveNo, OnQuotaCalculationProgress _onProgress)
			: base(_owner, _userId, _projectId)
		{
			this.questionnaire = _questionnaire;
			this.resrespondent = "";
			this.importationWaveNo = _importationWaveNo;

			this.doGenerateStoredProc = false;
			this.doRecomputeQuotas = true;

			this.stratumsIdsForIntelligentRecompute = null;

			this.onProgress = _onProgress;
		}

		/// <summary>
		/// Sets up a recompute for one respondent with no wave and no progress callback. A null or
		/// empty id falls through to the full-project path.
		/// </summary>
		public QuotaCalculationTask(ActiveBusinessTasks _owner, int _userId, int _projectId, DBQuestionnaire _questionnaire, string _resrespondent)
			: base(_owner, _userId, _projectId)
		{
			this.questionnaire = _questionnaire;
			this.resrespondent = _resrespondent;
			this.importationWaveNo = 0;

			this.doGenerateStoredProc = false;
			this.doRecomputeQuotas = true;

			this.stratumsIdsForIntelligentRecompute = null;
			this.onProgress = null;
		}

		/// <summary>
		/// The flags control generation and recompute independently. A list of stratum ids makes
		/// the generation step collect a separate batch, and RecomputeQuotas runs that batch
		/// instead of the full procedure.
		/// </summary>
		public QuotaCalculationTask(ActiveBusinessTasks _owner, int _userId, int _projectId, DBQuestionnaire _questionnaire, bool _doGenerateStoredProc, bool _doRecomputeQuotas, List<int> _stratumsIdsForIntelligentRecompute)
			: base(_owner, _userId, _projectId)
		{
			this.questionnaire = _questionnaire;
			this.resrespondent = null;
			this.importationWaveNo = 0;

			this.doGenerateStoredProc = _doGenerateStoredProc;
			this.doRecomputeQuotas = _doRecomputeQuotas;

			this.stratumsIdsForIntelligentRecompute = _stratumsIdsForIntelligentRecompute;
			this.onProgress = null;
		}

		/// <summary>
		/// The title joins the two resource tokens with " &amp; " when both flags are set, uses a
		/// single token when only one is set, and is an empty string when neither is set.
		/// </summary>
		public override string Title
		{
			get
			{
				string retVal = "";
				if (this.doRecomputeQuotas)
				{
					retVal = "##BusinessProcess_QuotasCalculation##";
				}
								
				if (this.doGenerateStoredProc)
				{
					if (this.doRecomputeQuotas)
					{
						retVal += " & ";
					}

					retVal += "##BusinessProcess_GenerateQuotasCalculationStoredProcedures##";

				}
				return retVal;
			}
		}
	}
}
