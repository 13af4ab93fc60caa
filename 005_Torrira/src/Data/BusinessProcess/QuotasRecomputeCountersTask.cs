/*
 * Runs two project-level business tasks against the project database. One reindexes quotas through
 * a stored procedure; the other either zeroes the quota counters or recomputes them. Both open a
 * project client in TaskProcess and dispose it in a finally block, so the client is released
 * whether the call succeeds or throws.
 */
using System;
using Torrira.Common.DataAccessLayer;
namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Business task reindexing the quotas of a project.
    /// </summary>
    [Serializable]
    public class QuotasReindexTask : BusinessTask
    {
        public QuotasReindexTask(ActiveBusinessTasks _owner, int _userId, int _projectId, string action) : base(_owner, _userId, _projectId)
        {
            // A null action leaves executionData as the base class set it; any other value,
            // including an empty string, is stored.
            if (action != null)
            {
                executionData = action;
            }
        }

        protected override void TaskProcess()
        {
            VxDbClient projectClient = null;
            try
            {
                projectClient = CreateProjectDbClient(projectId);
                projectClient.ExecuteStoredProc("sp_QuotasReindex",
                   new VxDbParameter(VxDbType.Int, "@ProjectId", projectId),
                   new VxDbParameter(VxDbType.Int, "@UserId", int.Parse(userId.ToString())));
            }
            finally
            {
                if (projectClient != null)
                {
                    projectClient.Dispose();
                    projectClient = null;
                }
            }
        }
        public override String Title
        {
            get
            {
                return "##BusinessProcess_QuotasReindex##";
            }
        }
    }

    /// <summary>
    /// Business task recomputing (or resetting) the quota counters of a project.
    /// </summary>
    [Serializable]
    public class QuotasRecomputeCountersTask : BusinessTask
    {
        /// <summary>
        /// When true, TaskProcess only zeroes the counter columns and skips the stored procedure
        /// and both tracking steps.
        /// </summary>
        bool resetOnly;
        public QuotasRecomputeCountersTask(ActiveBusinessTasks _owner, int _userId, int _projectId, bool _resetOnly)
            : base(_owner, _userId, _projectId)
        {
            resetOnly = _resetOnly;
        }
        protected override void TaskProcess()
        {
            VxDbClient projectClient = null;
            try
            {
                projectClient = CreateProjectDbClient(projectId);
                progress = 0;
                if (resetOnly)
                {
                    // The update has no WHERE clause, so every row of the quota table gets
                    // qtfrequence, qtonline and qtunused set to 0.
                    projectClient.ExecuteNonQuery("update quota set qtfrequence=0,qtonline=0,qtunused=0");
                }
                else
                {

                    // Step 1 runs before the stored procedure, and its XML is held until the
                    // recompute is done; step 2 is called with it only when that XML is neither
                    // null nor empty.
                    string xml = CallIntWebForQuotaTrackingStep1(projectClient);
                    projectClient.ExecuteStoredProc("sp_RecomputeQuotaCounters",
                   new VxDbParameter(VxDbType.Int, "@ProjectId", projectId),
                   new VxDbParameter(VxDbType.Int, "@UserId", int.Parse(userId.ToString())));

                    if (!string.IsNullOrEmpty(xml))
                    {
                        CallIntWebForQuotaTrackingStep2(xml);
                    }
                }
                BusinessTaskComplete(true, null);

            }
            catch (Exception ex)
            {
                // Any failure, including one from the tracking steps, is handed to
                // BusinessTaskComplete and does not propagate out of TaskProcess.
                BusinessTaskComplete(false, ex);
            }
            finally
            {
                // Set in finally, so progress reaches 100 on both success and failure.
                progress = 100;
                if (projectClient != null)
                {
                    projectClient.Dispose();
                    projectClient = null;
                }
            }
        }

        public override string Title
        {
            get
            {
                return "##BusinessProcess_QuotasRecomputeCounters##";
            }
        }
    }
}
