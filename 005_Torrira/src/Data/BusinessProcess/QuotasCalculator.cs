using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Torrira.Business.BusinessProcess;
using Torrira.Common.FilterLib;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Linq.Expressions;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Business class for starting and following the quota calculation tasks of a project
    /// </summary>
    [Serializable]
    public class QuotasCalculator : BaseBusinessClass
    {
        /// <summary>
        /// Returns the running quota calculation task for the project, or a running counter
        /// recompute task if there is none. Returns null when neither is active.
        /// </summary>
        public static BusinessTask GetQuotaCalculationTask(int _projectID)
        {

            BusinessTask businessTask = ActiveBusinessTasks.Instance.GetActiveTask(typeof(QuotaCalculationTask).ToString(), _projectID);
            if (businessTask == null)
            {
                businessTask = ActiveBusinessTasks.Instance.GetActiveTask(typeof(QuotasRecomputeCountersTask).ToString(), _projectID);

            }
            return businessTask;


        }

        /// <summary>
        /// Check if quotance task is active for a current project 
        /// </summary>
        /// <param name="_projectID"></param>
        /// <returns></returns>
        public static bool GetQuotaCalculationTaskIsAlive(int _projectID)
        {
            // True while either task type is alive for the project, so a recompute blocks a new
            // calculation just as a calculation does.
            return ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(QuotasRecomputeCountersTask).ToString(), _projectID) || ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(QuotaCalculationTask).ToString(), _projectID);
        }

        /// <summary>
        /// Holds the last threaded calculation started for each project, keyed by project id. It is
        /// created on first use and shared across the process.
        /// </summary>
        public static Dictionary<int, BusinessTask> tasks { get; set; }




        /// <summary>
        /// Returns null when no calculation was started for the project in this process. An entry
        /// stays after its task finishes until the next start replaces it.
        /// </summary>
        public static BusinessTask GetQuotaCalculationTaskProgress(int projectID)
        {
            if (QuotasCalculator.tasks == null || !QuotasCalculator.tasks.ContainsKey(projectID))
                return null;
            return QuotasCalculator.tasks[projectID];
        }

        /// <param name="_userID"></param>
        /// <param name="_projectID"></param>
        /// <param name="_questionnaire"></param>
        /// <returns></returns>
        public static bool ThreadedCalculateQuotas(int _userID, int _projectID, DBQuestionnaire _questionnaire)
        {
            // Uses importation wave 0 and no progress callback.
            return ThreadedCalculateQuotas(_userID, _projectID, _questionnaire, 0, null);
        }

        /// <summary>
        /// This method can be called to run the computation of quotas as a thread so that
        /// you can handle the progress of the task.
        /// Only one instance of this task can run at a time (checked by this method)
        /// In addition of that a SqlAppLock Instance is used to prevent concurrent task running
        /// </summary>
        public static bool ThreadedCalculateQuotas(int _userID, int _projectID, DBQuestionnaire _questionnaire, int _importationWaveNo, OnQuotaCalculationProgress _onProgress)
        {


            // The application lock is requested before the live-task check. A lock held elsewhere
            // therefore raises QuotaCalculationAppLockException instead of returning false.
            SqlAppLock masterSqlAppLock = new SqlAppLock(_projectID);
            if (masterSqlAppLock.GetLock() == false)
            {

                throw new QuotaCalculationAppLockException("##Quota_ActiveSqlLock_InProcess##");

            }

            if (GetQuotaCalculationTaskIsAlive(_projectID))
            {
                // no need to stat a second one
                masterSqlAppLock.ReleaseLock(true);
                return false;


            }
            if (QuotasCalculator.tasks == null)
                QuotasCalculator.tasks = new Dictionary<int, BusinessTask>();
            // Drops the previous entry for the project so that Add below cannot throw on a
            // duplicate key.
            if (QuotasCalculator.tasks.Any(x => x.Key == _projectID))
                QuotasCalculator.tasks.Remove(_projectID);


            try
            {
                BusinessTask quotaThread = new QuotaCalculationTask(ActiveBusinessTasks.Instance, _userID, _projectID, _questionnaire, _importationWaveNo, _onProgress);
                // The task is started, then registered, and only after that is the lock released.
                quotaThread.ExecuteThreaded();
                QuotasCalculator.tasks.Add(_projectID, quotaThread);
                masterSqlAppLock.ReleaseLock(true);
            }

            catch (Exception e)
            {

                throw e;
            }


            return true;

        }

        /// <summary>
        /// Generates the calculation procedures and then recomputes only the given strata, in the
        /// background. This path has no live-task check and takes no application lock.
        /// </summary>
        public static void GenerateQuotasCalculationStoreProcAndRecomputeThreaded(int _userID, int _projectID, Torrira.Data.DBQuestionnaire _questionnaire, List<int> _stratumsIdsForIntelligentRecompute)
        {
            BusinessTask quotaThread = new QuotaCalculationTask(ActiveBusinessTasks.Instance, _userID, _projectID, _questionnaire, true, true, _stratumsIdsForIntelligentRecompute);
            quotaThread.ExecuteThreaded();
        }

        /// <summary>
        /// Blocking variant. It returns true once Execute returns.
        /// </summary>
        public static bool CalculateQuotas(int _userID, int _projectID, DBQuestionnaire _questionnaire, int _importationWaveNo, OnQuotaCalculationProgress _onProgress)
        {
            QuotaCalculationTask calculationTask = new QuotaCalculationTask(ActiveBusinessTasks.Instance, _userID, _projectID, _questionnaire, _importationWaveNo, _onProgress);
            calculationTask.Execute();
            return true;
        }

        /// <summary>
        /// Recalculate quotas for a specific respondent after a modification in the db (respondent deletetion for example)
        /// </summary>
        /// <param name="_userID"></param>
        /// <param name="_projectID"></param>
        /// <param name="_questionnaire"></param>
        /// <param name="_resrespondent"></param>
        /// <returns></returns>
        public static bool CalculateQuotasForRespondent(int _userID, int _projectID, DBQuestionnaire _questionnaire, string _resrespondent)
        {
            // The null owner means this task is not registered with ActiveBusinessTasks, so the
            // status lookups above never see it.
            QuotaCalculationTask calculationTask = new QuotaCalculationTask(null, _userID, _projectID, _questionnaire, _resrespondent);
            calculationTask.Execute();
            return true;
        }

        public static void ReindexQuotas(int _userID, int _projectID, string action)
        {
            QuotasReindexTask reindexTask = new QuotasReindexTask(ActiveBusinessTasks.Instance, _userID, _projectID, action);
            reindexTask.ExecuteThreaded();
        }
        public static void RecomputeCounters(int _userID, int _projectID, bool _resetOnly)
        {
            // Runs synchronously despite the task type, so the caller waits for the reset or
            // recompute.
            QuotasRecomputeCountersTask reindexTask = new QuotasRecomputeCountersTask(ActiveBusinessTasks.Instance, _userID, _projectID, _resetOnly);
            reindexTask.Execute();

        }

        public static void GenerateQuotasCalculationStoredProcedures(int _userID, int _projectID, DBQuestionnaire _questionnaire)
        {

            // The flags request procedure generation without the recompute, in the background.
            QuotaCalculationTask calculationTask = new QuotaCalculationTask(ActiveBusinessTasks.Instance, _userID, _projectID, _questionnaire, true, false, null);
            calculationTask.ExecuteThreaded();

        }

        /// <summary>
        /// Retrieve Sql source for a stored procedure
        /// </summary>
        /// <param name="_projectId"></param>
        /// <param name="_storedProcName"></param>
        /// <returns>return a string list oif the SQL source code for tthe stored procedure</returns>
        public static List<string> GetStoredProcSourceCode(int _projectId, string _storedProcName)
        {
            VxDbClient projectClient = CreateProjectDbClient(_projectId);
            try
            {
                // The name sits inside a bracketed identifier inside an N'...' literal, so both
                // closing brackets and quotes are doubled: a]b'c becomes a]]b''c.
                string quotedName = _storedProcName.Replace("]", "]]").Replace("'", "''");
                string query1 = "select * from dbo.sysobjects where id = object_id(N'[dbo].[" + quotedName + "]') and OBJECTPROPERTY(id, N'IsProcedure') = 1";
                if (projectClient.ExecuteQuery(query1).Tables[0].Rows.Count == 0)
                {
                    // no such stored proc
                    return null;
                }
                // sp_HelpText returns the source as rows with a single text column. The rows are
                // collected in their returned order.
                DataSet sqlResult = projectClient.ExecuteQuery("EXEC sp_HelpText '" + _storedProcName.Replace("'", "''") + "'");
                List<string> sqlStrings = new List<string>();

                foreach (DataRow row in sqlResult.Tables[0].Rows)
                {
                    sqlStrings.Add(row[0].ToString());
                }
                return sqlStrings;
            }
            catch (Exception e)
            {
                // Any failure returns null, the same result as a missing procedure. Either way the
                // connection is closed in finally.
                return null;
            }
            finally
            {
                projectClient.CloseConnection();
            }
        }
        /// <summary>
        /// Tests if a stored procedure has an empty body
        /// </summary>
        /// <param name="_projectId"></param>
        /// <param name="_storedProcName"></param>
        /// <returns></returns>
        public static bool DoStoredProcIsEmpty(int _projectId, string _storedProcName)
        {
            // A missing procedure or a failed read counts as empty.
            List<string> lines = GetStoredProcSourceCode(_projectId, _storedProcName);
            if (lines == null)
            {
                return true;
            }
            bool isEmpty = true;
            bool endOfDef = false;
            // Lines up to the first line that is only AS form the header. Any non-blank line after
            // it means the body is not empty. When AS shares a line with other text, endOfDef is
            // never set and the result is true.
            foreach (string line in lines)
            {
                if (endOfDef && line.Trim().Length > 0)
                {
                    // this is no an empty storedproc
                    return false;
                }
                else if (!endOfDef && line.Trim().ToUpper() == "AS")
                {
                    endOfDef = true;
                }
            }
            return isEmpty;
        }

    }
}
