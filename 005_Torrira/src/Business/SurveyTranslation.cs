/*
 * Refreshes the rows of a TimeZones table from the .NET TimeZoneInfo data, for each
 * id-to-zone-name pair in a shared mapping. It first makes sure the MSTimeZoneID column exists.
 * Then, for each zone, it reads the base offset and the DST transition months and weeks from the
 * adjustment rule that covers the current date. It logs one row per zone and runs one UPDATE per
 * zone. A failure on one zone is logged and the loop moves on to the next. UserSurveysResult only
 * holds a list of surveys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;

namespace Torrira.Business
{
	public class UserSurveysResult
	{
		public IList<Survey> Surveys { get; set; }
	}

	public static class TimeZones
	{
		#region methods
		public static void Update(VxDbClient _dbclient)
		{
			VxLogger.Instance.LogMessage("");
			VxLogger.Instance.LogMessage("-----------------------------------------------------------------------------------------------------------------------------");
			VxLogger.Instance.LogMessage(" Update CC TimeZone info  with available Microsoft TimeZoneInfo occuring at " + DateTime.Now.ToLongDateString());
			VxLogger.Instance.LogMessage("-----------------------------------------------------------------------------------------------------------------------------");
			VxLogger.Instance.LogMessage("ID Name                            gmtBias\tisDST\tdstBias\tstdDay\tstdMth\tdstDay\tdstMth");
			VxLogger.Instance.LogMessage("-----------------------------------------------------------------------------------------------------------------------------");
			// This must run before the loop, because each UPDATE below writes the MSTimeZoneID
			// column.
			UpdateTZTableStructure(_dbclient);

			string timeZoneName = "";
			foreach (KeyValuePair<int, string> mapping in Torrira.Common.DateAndTime.TimeZones.CCTimeZonesMapping)
			{
				timeZoneName = mapping.Value;
				try
				{
					TimeZoneInfo timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneName);
					int id = mapping.Key;
					// The offset is in hours, so a zone at UTC+05:30 stores 5.5.
					double gmtBias = timeZoneInfo.BaseUtcOffset.TotalHours;
					double dstBias = 0d;
					bool isDst = false;
					int standardMonth = 0;
					int standardDay = 0;
					int dstMonth = 0;
					int dstDay = 0;
					string msTimeZoneId = timeZoneName;
					string remark = "";

					if (timeZoneInfo.SupportsDaylightSavingTime)
					{
						TimeZoneInfo.AdjustmentRule rule = GetActualRule(timeZoneInfo);
						if (rule != null)
						{
							dstBias = rule.DaylightDelta.TotalHours;
							// isDst records whether the current moment is in daylight time, not
							// whether the zone uses DST at all.
							isDst = timeZoneInfo.IsDaylightSavingTime(DateTime.Now);
							standardMonth = rule.DaylightTransitionEnd.Month;
							dstMonth = rule.DaylightTransitionStart.Month;
							// The day columns get the transition's Week value (1 to 5, with 5
							// meaning the last week), not a day of the month.
							standardDay = rule.DaylightTransitionEnd.Week;
							dstDay = rule.DaylightTransitionStart.Week;
						}
						else
						{
							// The DST fields keep their zero defaults, and only the log line
							// carries this remark.
							remark = "!had DST but no actual rules @ " + DateTime.Now.ToLongDateString();
						}
					}

					int dstActive = isDst ? 1 : 0;
					// Single quotes are doubled so the name fits inside the quoted SQL literal
					// below.
					msTimeZoneId = msTimeZoneId.Replace("'", "''");
					VxLogger.Instance.LogMessage(string.Format("{0,2} {1,-36}{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}",
						id, msTimeZoneId, gmtBias, isDst, dstBias, standardDay, standardMonth, dstDay, dstMonth, remark));

					// Invariant culture keeps 5.5 from being written as 5,5 under cultures that
					// use a decimal comma.
					string query = string.Format(" UPDATE TimeZones SET gmtbias={0}, dstbias={1}, dstactive={2},standardmonth={3},standardday={4},dstmonth={5},dstday={6},MSTimeZoneID='{7}' WHERE id = {8}",
						gmtBias.ToString(CultureInfo.InvariantCulture),
						dstBias.ToString(CultureInfo.InvariantCulture),
						dstActive, standardMonth, standardDay, dstMonth, dstDay, msTimeZoneId, id);
					if (!_dbclient.ExecuteNonQuery(query))
					{
						VxLogger.Instance.LogError("Business.TimeZones.Update: Error running this Query: " + query);
					}
				}
				catch (Exception ex)
				{
					// This also catches a failed FindSystemTimeZoneById, so an unknown zone name
					// skips only that row.
					VxLogger.Instance.LogError("Business.TimeZones.Update: " + timeZoneName + " not found exception!! (" + mapping.Key.ToString() + ")  " + ex.Message);
				}
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Returns the last rule whose date range contains now, or null when no rule does.
		/// </summary>
		private static TimeZoneInfo.AdjustmentRule GetActualRule(TimeZoneInfo _tzInfo)
		{
			TimeZoneInfo.AdjustmentRule[] rules = _tzInfo.GetAdjustmentRules();
			TimeZoneInfo.AdjustmentRule actualRule = null;
			foreach (TimeZoneInfo.AdjustmentRule rule in rules)
			{
				if (rule.DateStart <= DateTime.Now && DateTime.Now <= rule.DateEnd)
				{
					actualRule = rule;
				}
			}
			return actualRule;
		}

		private static void UpdateTZTableStructure(VxDbClient _dbclient)
		{
			// The column is added only when it is missing, so the query can run on every Update
			// call.
			string query = "IF NOT EXISTS(SELECT * FROM sys.columns  WHERE Name = N'MSTimeZoneID'   AND Object_ID = Object_ID(N'TimeZones'))  \r\nBEGIN   \r\n     ALTER TABLE TimeZones   \r\n     ADD MSTimeZoneID nvarchar(250);   \r\nEND   \r\n";
			if (!_dbclient.ExecuteNonQuery(query))
			{
				VxLogger.Instance.LogError("(UpdateTZTableStructure) Error running this Query: " + query);
			}
		}
		#endregion
	}
}
