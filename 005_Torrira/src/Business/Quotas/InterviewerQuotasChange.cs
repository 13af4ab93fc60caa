/*
 * Holds one pending interviewer quota for a stratum and, when executed, writes it to the
 * QuotasAgent table of the project's database. Key joins the stratum and the agent, so changes for
 * the same pair can be matched; for example, stratum 3 and agent 17 give "3_17". Execute reports
 * success only when the update touched a row, so a pair with no QuotasAgent row returns false and
 * nothing is inserted.
 */
using System;
using Torrira.Business.Quota;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Data;

namespace Torrira.Business.Quotas
{
	/// <summary>
	/// A new quota of one interviewer for one stratum; one change per stratum and interviewer.
	/// </summary>
	[Serializable]
	public class InterviewerQuotasChange : IChange
	{
		private readonly int projectId;
		private readonly int userId;
		/// <summary>
		/// This is the local time when the change object was created, not when Execute runs.
		/// </summary>
		private readonly DateTime changeDate = DateTime.Now;
		private readonly int stratum;
		private readonly int agentId;
		private readonly int quota;

		public InterviewerQuotasChange(int _projectId, int _userId, int _stratum, int _agentId, int _quota)
		{
			projectId = _projectId;
			userId = _userId;
			stratum = _stratum;
			agentId = _agentId;
			quota = _quota;
		}

		public int ProjectId => projectId;

		public int UserID => userId;

		public DateTime ChangeDate => changeDate;

		public string Key => stratum + "_" + agentId;

		public bool Execute()
		{
			VxDbClient client = null;
			try
			{
				client = BaseBusinessClass.CreateProjectDbClient(projectId);
				return client.ExecuteNonQuery("UPDATE QuotasAgent SET Quota = @Quota WHERE Stratum = @Stratum AND AgentId = @AgentId",
					new VxDbParameter(VxDbType.Int, "@Quota", quota), new VxDbParameter(VxDbType.Int, "@Stratum", stratum), new VxDbParameter(VxDbType.Int, "@AgentId", agentId)) > 0;
			}
			catch (Exception ex)
			{
				// A failure is reported by the result, as IChange says.
				VxLogger.Instance.LogError(ex);
				return false;
			}
			finally
			{
				// The connection is closed whether the update succeeded or threw; a null client
				// means creating it already failed.
				if (client != null)
					client.CloseConnection();
			}
		}

		public override string ToString()
		{
			return "Stratum " + stratum + ", interviewer " + agentId + ": " + quota;
		}
	}
}
