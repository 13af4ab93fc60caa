/*
 * Holds the SQL text for reading a respondent and its related tables, plus helpers that run it
 * over a caller's connection. Most selects join on the session temp table #TmpRespondent, so it
 * must be filled first on the same connection and session. That happens either through
 * CreateTmpRespondent before separate queries and DropTmpRespondent after, or inside the single
 * batch SelectRespondentDataTables. GetDSFromRespondentDataTables runs that batch into a DataSet,
 * and GetListInfos turns a reader over Respondent rows into RespondentObject entries.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Torrira.Common.DataLayer;
using Torrira.Service;

namespace Torrira.Common.Data
{
	/// <summary>
	/// Respondent Database Access Methods
	/// </summary>
	[Serializable]
	public class RespondentDB
	{
		private static string CreateTempRespondent =
			"SELECT Res.ResRespondent, Res.ResLanguage, Res.ResTimeZone, Res.ResCallbackDate, Res.ResIntervCall, "
			+" Res.ResTimeSlot, Res.ResCallCount, Res.ResLastCallDate, Res.ResVersion, Res.ResPriority, "
			+" Res.ResCompleted, Res.ResConfidPhone, Res.ResSeed, Res.Resphone,  "
			+" Res.ResCodeResult, Res.ResWaveNo, Res.ResBlocked, Res.ResCompPredictive, Res.ResCall, "
			+" Res.ResMonitored, Res.ResLastCompQuest, Res.ResPreviousCallDate, Res.ResWaveImportNo "
			+ "INTO #TmpRespondent "
			+ "FROM Respondent AS Res "
			+ "WHERE Res.ResRespondent = @respondent; ";

		/// <summary>
		/// Has no WHERE clause and copies every respondent; it also carries ResNumber, which
		/// CreateTempRespondent leaves out.
		/// </summary>
		private static string CreateTempRes =
			"SELECT Res.ResRespondent, Res.ResLanguage, Res.ResTimeZone, Res.ResCallbackDate, Res.ResIntervCall, "
			+ " Res.ResTimeSlot, Res.ResCallCount, Res.ResLastCallDate, Res.ResVersion, Res.ResPriority, "
			+ " Res.ResCompleted, Res.ResConfidPhone, Res.ResSeed, Res.Resphone, Res.ResNumber, "
			+ " Res.ResCodeResult, Res.ResWaveNo, Res.ResBlocked, Res.ResCompPredictive, Res.ResCall, "
			+ " Res.ResMonitored, Res.ResLastCompQuest, Res.ResPreviousCallDate, Res.ResWaveImportNo "
			+ "INTO #TmpRespondent "
			+ "FROM Respondent AS Res; ";


		private static string DropTempRespondent =
			"DROP TABLE #TmpRespondent; ";

		/// <summary>
		/// Public and ends without a semicolon or WHERE clause, so RespondentObjects.GetAll can
		/// append either form.
		/// </summary>
		public static string SelectRespondent =
            "SELECT Res.ResRespondent, Res.ResLanguage, Res.ResTimeZone, Res.ResCallbackDate, Res.ResIntervCall, "
            + " Res.ResTimeSlot, Res.ResCallCount, Res.ResLastCallDate, Res.ResVersion, Res.ResPriority, "
            + " Res.ResCompleted, Res.ResConfidPhone, Res.ResSeed, Res.Resphone,  "
            + " Res.ResCodeResult, Res.ResWaveNo, Res.ResBlocked, Res.ResCompPredictive, Res.ResCall, "
            + " Res.ResMonitored, Res.ResLastCompQuest, Res.ResPreviousCallDate, Res.ResWaveImportNo "
			+ "FROM Respondent AS Res ";

		private static string SelectHistoric =
			"SELECT His.HisRespondent, His.HisCallNumber, His.HisInterviewer, His.HisResult, His.HisCallDate,"
			+" His.HisTimeSlot, His.HisCallDuration, His.HisDataType, His.HisStartQuestion, His.HisEndQuestion,"
			+" His.HisMonitoring, His.HisDialerLine, His.HisWait, His.HisPause, His.HisFileReference, His.HisPreviousCallDate "
			+ "FROM Historic AS His "
			+ "INNER JOIN #TmpRespondent AS TmpRes ON TmpRes.ResRespondent = His.HisRespondent; ";

		private static string SelectResponse =
			"SELECT Rps.RpsRespondent, Rps.RpsQuestion, Rps.RpsMatrix, Rps.RpsMention, "
			+"Rps.RpsContent, Rps.RpsOpened, Rps.RpsType "
			+ "FROM Response AS Rps "
			+ "INNER JOIN #TmpRespondent AS TmpRes ON TmpRes.ResRespondent = Rps.RpsRespondent; ";

		private static string SelectNote =
			"SELECT Nt.NotRespondent, Nt.NotDateTime, Nt.NotInterv, Nt.NotQuestion, Nt.NotMatrix, Nt.NotNote "
			+ "FROM Note AS Nt "
			+ "INNER JOIN #TmpRespondent AS TmpRes ON TmpRes.ResRespondent = Nt.NotRespondent; ";

		private static string SelectStratum =
			"SELECT St.StrRespondent, St.StrStratum "
			+ "FROM Stratum AS St "
			+ "INNER JOIN #TmpRespondent AS TmpRes ON TmpRes.ResRespondent = St.StrRespondent; ";

		/// <summary>
		/// Quotas are matched through the respondent's strata rather than by respondent, and the IN
		/// subquery returns each matching quota row once even when several temp rows share a
		/// stratum.
		/// </summary>
		private static string SelectQuotas =
			"SELECT Qt.QtStratum, Qt.QtCriterion, Qt.QtLabel, Qt.QtQuota, Qt.QtSchedule, Qt.QtGroup, Qt.QtWeight, Qt.QtUnused, "
			+ " Qt.QtOnLine, Qt.QtFrequence, Qt.QtPriority, Qt.QtRelative, Qt.QtPeriodic, Qt.QtStatus, Qt.QtStatusTemp, Qt.QtLastUpDate "
			+ "FROM Quota AS Qt "
			+ "WHERE Qt.QtStratum IN (SELECT St.StrStratum FROM Stratum AS St "
			+ "INNER JOIN #TmpRespondent AS TmpRes ON TmpRes.ResRespondent = St.StrRespondent); ";

		private static string SelectTimeSlotHit =
			"SELECT Tsh.TshRespondent, Tsh.TshTimeSlot "
			+ "FROM TimeSlotHit AS tsh "
			+ "INNER JOIN #TmpRespondent AS TmpRes ON TmpRes.ResRespondent = Tsh.TshRespondent; ";

		/// <summary>
		/// Not joined to the temp table, so every time slot is returned whatever the respondent.
		/// </summary>
		private static string SelectTimeSlot =
			"SELECT Tsl.TslNumber, Tsl.TslWeekDay, Tsl.TslStartTime, Tsl.TslEndTime, Tsl.TslTimeSlot "
			+ "FROM TimeSlot AS Tsl; ";

		/// <summary>
		/// SELECT ... INTO returns no result set, so this batch yields seven, filled in order into
		/// tables named Table through Table6: Historic, Response, Note, Stratum, Quota,
		/// TimeSlotHit, TimeSlot. The temp table is created in the same batch, so it exists for the
		/// selects that follow.
		/// </summary>
		public static string SelectRespondentDataTables =
			CreateTempRes + SelectHistoric + SelectResponse + SelectNote + SelectStratum +
			SelectQuotas + SelectTimeSlotHit + SelectTimeSlot;

		public RespondentDB()
		{
		}

		public static void ExecuteQuery(IDbConnection connection, string sqlquery, string respondent)
		{
			IProviderFactory provider = ProviderFactory.Instance;
			IDbCommand Command = provider.GetSqlCommand( connection, sqlquery);
			Command.Parameters.Add(provider.GetParameterValue("respondent", DbType.String, respondent));
			// A closed connection is opened and closed again here. Session temp tables such as
			// #TmpRespondent end when the connection closes, so callers keep it open around them.
			bool opened = connection.State == ConnectionState.Closed;
			if (opened)
				connection.Open();
			Command.ExecuteNonQuery();
			if (opened)
				connection.Close();
		}

		/// <summary>
		/// Pair with DropTmpRespondent on the same still-open connection; running this twice in one
		/// session fails because #TmpRespondent already exists.
		/// </summary>
		public static void CreateTmpRespondent(IDbConnection connection, string respondent)
		{
			ExecuteQuery(connection, CreateTempRespondent, respondent);
		}

		public static void DropTmpRespondent(IDbConnection connection, string respondent)
		{
			ExecuteQuery(connection, DropTempRespondent, respondent);
		}

		static public DataSet GetDSFromQuery(IDbConnection connection, string sqlquery, string respondent)
		{
			IProviderFactory provider = ProviderFactory.Instance;
			IDbCommand command = provider.GetSqlCommand( connection, sqlquery);
			command.Parameters.Add(provider.GetParameterValue("respondent", DbType.String, respondent));

			// The cast requires the provider's command to be a SqlCommand. Fill opens and closes
			// the connection itself when it is closed, and each result set becomes its own table.
			SqlDataAdapter da = new SqlDataAdapter((SqlCommand)command);
			DataSet returnDS = new DataSet();

			da.Fill(returnDS);

			return returnDS;
		}

		public static DataSet GetDSFromRespondentDataTables(IDbConnection connection, string respondent)
		{
			return GetDSFromQuery(connection, SelectRespondentDataTables, respondent);
		}

		public static void Delete(IDbTransaction transaction, string respondent)
		{
		}

		public static void Insert(IDbTransaction transaction, RespondentObject ro)
		{
		}

		public static void Update(IDbTransaction transaction, RespondentObject ro)
		{
		}

		public static void GetListInfos(RespondentObjects list, IDbCommand command)
		{
			// Reads rows until the reader is exhausted; the ResRespondent ordinal is looked up
			// once, so the query must return that column.
			IDataReader dr = ProviderFactory.Instance.GetReader(command);

			try
			{
				RespondentObject ro;
				DataPrimaryKey dp;

				int respondentidindex = dr.GetOrdinal("ResRespondent");

				while (dr.Read())
				{
					ro = new RespondentObject();
					dp = new DataPrimaryKey();

					// GetString needs a non-null string value; the same value serves as both the
					// key field and RespondentId.
					dp.Fields.Add("ResRespondent", dr.GetString(respondentidindex));

					ro.PrimaryKey = dp;
					ro.RespondentId = dr.GetString(respondentidindex);

					list.Add(ro);
				}
			}
			finally
			{
				// Closed in finally, so the reader is released even when a row fails to read.
				dr.Close();
			}
		}
	}
}
