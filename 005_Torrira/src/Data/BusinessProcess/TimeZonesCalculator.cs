/*
 * Runs the stored procedure sp_RecomputeTimeZones for one project as a background task.
 * ThreadedCalculateTimeZones returns false without starting anything when a
 * TimeZonesCalculationTask is already alive for that project. Otherwise it starts one and returns
 * true.
 */
using System;

using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    

    public class TimeZonesCalculator : BaseBusinessClass
    {
        public static BusinessTask GetTimeZonesCalculationTask(int _projectID)
        {
            // Running tasks are found by the task type's name together with the project id, the
            // same scheme SampleSorter uses.
            return ActiveBusinessTasks.Instance.GetActiveTask(typeof(TimeZonesCalculationTask).ToString(), _projectID);
        }

        public static bool GetTimeZonesCalculationTaskIsAlive(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(TimeZonesCalculationTask).ToString(), _projectID);
        }

        public static bool ThreadedCalculateTimeZones(int _userID, int _projectID)
        {
            if (GetTimeZonesCalculationTaskIsAlive(_projectID)) return false;
            TimeZonesCalculationTask task = new TimeZonesCalculationTask(ActiveBusinessTasks.Instance,
                                                         _userID, _projectID);
            task.ExecuteThreaded();

            return true;
        }

    }

    [Serializable]
    public class TimeZonesCalculationTask : BusinessTask
    {
        override protected void TaskProcess()
        {
            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(ProjectId);

            // Both ids are fields inherited from BusinessTask and reach the procedure as
            // @ProjectId and @UserId.
            VxDbParameter[] arParams =
                                   {
                                       new VxDbParameter(VxDbType.Integer, "@ProjectId", projectId),
                                       new VxDbParameter(VxDbType.Integer, "@UserId", userId)
                                   };

            client.ExecuteStoredProc("sp_RecomputeTimeZones", arParams);
        }

        public TimeZonesCalculationTask(ActiveBusinessTasks _owner, int _userId, int _projectId)
            : base(_owner, _userId, _projectId)
        {
        }

        /// <summary>
        /// Resource-style key used as the task's display title.
        /// </summary>
        public override string Title
        {
            get
            {
                return "##BusinessProcess_RecomputeTimeZones##";
            }
        }
    }
}
