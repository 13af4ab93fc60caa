/*
 * Saves edits made to a respondent from a browse view. When response rows are supplied,
 * TaskProcess sends all of them to sp_UpdateRespondentResponse in one batch, then updates the
 * respondent record through sp_UpdateRespondentFromBrowse with bound parameters, and then
 * recalculates quotas. Response rows for the tzone and int questions overwrite the time zone and
 * result code, so those values are set before the field update reads them. A static helper saves a
 * single response outside the task.
 */
using System;
using System.Linq;
using System.Text;
using Torrira.Common.DataAccessLayer;
using System.Data;
using System.Data.SqlClient;

namespace Torrira.Data.BusinessProcess
{
	[Serializable]
	public class RespondentUpdateTask : BusinessTask
	{
		string resRespondent;
		DataTable responses;
		string resPhone;
		string resPin;
		int resTimeZone;
		DateTime resCallBackDate;
		string resCodeResult;
		private int userTimeZone;

		#region SQL



		/// <summary>
		/// Placeholders: project, user, collect mode, respondent, question, matrix, mention,
		/// content, open end, response type, call id, source. The text arguments are quoted here,
		/// and callers double single quotes before formatting.
		/// </summary>
		private static string SQL_UpdateResponse = "exec sp_UpdateRespondentResponse {0},{1},{2},'{3}','{4}',{5},{6},N'{7}',N'{8}',{9},{10},N'{11}';";


		private static string SQL_UpdateRespondent = "exec sp_UpdateRespondentFromBrowse @ProjectId,@UserId,@ResRespondent,@ResPhone,@resPin,@ResTimeZone,@ResCallBackDate,@ResCodeResult;";
		#endregion

		#region Static methods
		/// <summary>
		/// Saves one response with collect mode 0 and response type 0. _content and _openend are
		/// not null-guarded, while respondent, question and source may be null.
		/// </summary>
		static public void UpdateResponse(int _projectId, int _userId,
			 string _respondent, string _question,
			 int _matrixIdx, int _mentionIdx,
			 string _content, string _openend, int _callId, string _source)
		{
			VxDbClient client = BaseBusinessClass.CreateProjectDbClient(_projectId);

			string sql = String.Format(SQL_UpdateResponse, _projectId, _userId, 0,
				_respondent?.Replace("'","''"), _question?.Replace("'","''"), _matrixIdx, _mentionIdx,
				_content.Replace("'","''"), _openend.Replace("'","''"), 0, _callId, _source?.Replace("'","''"));

			client.ExecuteQuery(sql);
		}
		#endregion

		#region Private methods

		private void UpdateRespondentResponses()
		{
			VxDbClient client = BaseBusinessClass.CreateProjectDbClient(ProjectId);
			StringBuilder fullSql = new StringBuilder();

			foreach (DataRow row in responses.Rows)
			{
				// A non-numeric tzone value sets resTimeZone to 0 through TryParse. A value that
				// is not a string makes the cast throw; the catch swallows it and leaves the
				// earlier value.
				if (row["rpsquestion"].ToString().ToLower() == "tzone")
				{
					try
					{
						Int32.TryParse((string)row["rpscontent"], out resTimeZone);
					}
					catch
					{ }
				}

				// An int answer replaces the result code passed to the constructor, and that new
				// value is what UpdateRespondentFields saves.
				if (row["rpsquestion"].ToString().ToLower() == "int")
				{
					try
					{
						resCodeResult = row["rpscontent"].ToString();
					}
					catch
					{ }
				}
				int collectmode;

				// A null collect mode is sent as 0.
				if (row.IsNull("collectmode"))
				{
					collectmode = 0;
				}
				else
				{
					collectmode = Convert.ToInt32(row["collectmode"]);
				}
				
				// Each row adds one exec statement ending in ';', with its own collect mode and
				// response type, call id 0 and source "Browse".
				fullSql.Append(string.Format(SQL_UpdateResponse, projectId, userId, collectmode,
				 row["rpsrespondent"].ToString().Replace("'","''"), row["rpsquestion"].ToString().Replace("'","''"), Convert.ToInt32(row["rpsmatrix"]), Convert.ToInt32(row["rpsmention"]),
				 row["rpscontent"].ToString().Replace("'","''"), row["rpsopened"].ToString().Replace("'", "''"), Convert.ToInt32(row["rpstype"]), 0, "Browse"));
			}

			// All collected statements run in one round trip.
			client.ExecuteQuery(fullSql.ToString());
		}

		private void UpdateRespondentFields()
		{
			VxDbClient client = BaseBusinessClass.CreateProjectDbClient(ProjectId);

			object pin;
			// A null or empty PIN is stored as database NULL instead of an empty string.
			if (resPin == null || resPin.Length == 0)
			{
				pin = DBNull.Value;
			}
			else
			{
				pin = resPin;
			}

			// The callback date is converted from the user's time zone to UTC only when it carries
			// date/time information; otherwise it is passed unchanged.
			if (Common.DateAndTime.Tools.HasDateTimeInfo(resCallBackDate))
			{ 
				resCallBackDate = Service.InternationalService.Instance.UserDateTimeToUTCDateTime(resCallBackDate, this.userTimeZone);
			}

			VxDbParameter[] parameters = new VxDbParameter[] {
				new VxDbParameter(VxDbType.Text,"@ProjectId",projectId),
				new VxDbParameter(VxDbType.Text,"@UserId",userId),
				new VxDbParameter(VxDbType.Text,"@ResRespondent",resRespondent),
				new VxDbParameter(VxDbType.Text,"@ResPhone",resPhone),
				new VxDbParameter(VxDbType.Text,"@ResPin",pin),
				new VxDbParameter(VxDbType.Text,"@ResTimeZone",resTimeZone),
				new VxDbParameter(VxDbType.Text,"@ResCallBackDate",resCallBackDate),
				new VxDbParameter(VxDbType.Text,"@ResCodeResult",resCodeResult)
			};

			client.ExecuteQuery(SQL_UpdateRespondent,parameters);
		}
		#endregion

		protected override void TaskProcess()
		{
			// Quotas are recalculated only when responses were saved, and only after the field
			// update has run.
			if (responses != null && responses.Rows.Count > 0)
			{
				UpdateRespondentResponses();
			}

			UpdateRespondentFields(); 


			if (responses != null && responses.Rows.Count > 0)
			{
				QuotasCalculator.CalculateQuotasForRespondent(UserId, ProjectId, QuestionnaireManager.GetQuestionnaireForProject(ProjectId), resRespondent);
			}
		}

		public RespondentUpdateTask(ActiveBusinessTasks _owner, int _userId, int _projectId,
			string _resrespondent, string _resPhone,string _resPin,int _resTimeZone,DateTime _resCallBackDate, string _resCodeResult, DataTable _responses, int _userTimeZone)
			: base(_owner, _userId, _projectId)
		{
			resRespondent = _resrespondent;
			resPhone = _resPhone;
			resPin = _resPin;
			resTimeZone = _resTimeZone;
			resCallBackDate = _resCallBackDate;
			resCodeResult = _resCodeResult;
			this.userTimeZone = _userTimeZone;
			responses = _responses;
			executionData = resRespondent;
				
		}

		/// <summary>
		/// Exposes the result code after TaskProcess, which may have been replaced by an int
		/// response row.
		/// </summary>
		public string ResCodeResult
		{
			get { return resCodeResult;  }
		}

		public int ResTimeZone
		{
			get { return resTimeZone;  }
		}

		public override string Title
		{
			get 
			{
				return "##BusinessProcess_UpdateRespondent##";
				
			}
		}
	}
}
