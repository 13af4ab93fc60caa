            /*
             * Runs project-configuration updates synchronously through static entry points,
             * covering callback rules, roles, role assignments, calendars, shifts, time slots,
             * field options, quotas and case restrictions. Each entry point builds a task object
             * bound to the shared ActiveBusinessTasks.Instance registry, the acting user, the
             * project and the changed DataSet, then hands it to one private runner. The runner
             * executes the task on the caller's thread and turns any recorded error into a thrown
             * exception. Two lookup methods query the same registry by the ProjectUpdaterTask type
             * name and a project id.
             */
            using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;


namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Every member shown is static, so the class holds no instance state of its own for
    /// serialization to carry.
    /// </summary>
    [Serializable]
    public class ProjectUpdater : BaseBusinessClass
    {
        /// <summary>
        /// The registry key is the full type name of ProjectUpdaterTask, not of the concrete task
        /// subclass, paired with the project id; what comes back when nothing matches is decided by
        /// ActiveBusinessTasks.
        /// </summary>
        public static BusinessTask GetProjectUpdaterTask(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTask(typeof(ProjectUpdaterTask).ToString(), _projectID);
        }

        /// <summary>
        /// Uses the same type-name and project-id key as GetProjectUpdaterTask, so both methods
        /// refer to the same registry entry.
        /// </summary>
        public static bool GetProjectUpdaterIsAlive(int _projectID)
        {
            return ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(ProjectUpdaterTask).ToString(), _projectID);
        }

        /// <summary>
        /// Every public update method funnels through here. That works only because each task class
        /// they build must convert to ProjectUpdaterTask.
        /// </summary>
        static private void ExecuteTask(ProjectUpdaterTask _task)
        {
            _task.Execute();
            // Failures recorded on the task rather than thrown by Execute would otherwise pass
            // silently, so this check is what makes the update methods fail visibly. An exception
            // thrown by Execute itself propagates unchanged.
            if (_task.ExecutionError != null)
            {
                // Keeps the recorded message and stores the original exception as InnerException,
                // so its type and stack trace remain available to callers.
                throw new Exception(_task.ExecutionError.Message, _task.ExecutionError);
            }
        }

        public static void UpdateCallBackRules(int _userId, int _projectId, DataSet _updatedDataSet)
        {
            ExecuteTask
                (
                    new UpdateCallBackRulesTask
                    (
                        ActiveBusinessTasks.Instance
                        , _userId
                        , _projectId
                        , _updatedDataSet
                    )
                );
        }


        public static void UpdateRole(int _userId, int _projectId, DataSet _updatedDataSet)
        {
            ExecuteTask
                (
                    new UpdateRoleTask(ActiveBusinessTasks.Instance, _userId, _projectId, _updatedDataSet)
                );
        }

        /// <summary>
        /// Takes both a source project (_projectId) and a target project (_toProjectId); the task
        /// receives them in that order.
        /// </summary>
        public static void CopyRoleAssignment(int _userId, int _projectId, int _toProjectId, DataSet _updatedDataSet)
        {
            ExecuteTask
                (
                    new CopyRoleAssignmentTask(ActiveBusinessTasks.Instance, _userId, _projectId, _toProjectId, _updatedDataSet)
                );
        }

        public static void UpdateRoleAssignment(int _userId, int _projectId, DataSet _updatedDataSet)
        {
            ExecuteTask
                (
                    new UpdateRoleAssignmentTask(ActiveBusinessTasks.Instance, _userId, _projectId, _updatedDataSet)
                );
        }

        public static void UpdateExtendedCallBackRules(int _userID, int _projectID, DataSet _updatedDataSet)
        {
            ExecuteTask
                (
                    new UpdateExtendedCallBackRulesTask
                    (
                        ActiveBusinessTasks.Instance
                        , _userID
                        , _projectID
                        , _updatedDataSet
                    )
                );
        }


        /// <summary>
        /// _disabledDates is an untyped ArrayList passed straight through. Its element type is
        /// whatever the calendar task expects, and nothing is checked here.
        /// </summary>
        public static void UpdateCallBackCalendar(int _userID, int _projectID, DataSet _updatedDataSet, ArrayList _disabledDates)
        {
            ExecuteTask
                (
                        new UpdateCallBackCalendarTask
                        (
                            ActiveBusinessTasks.Instance
                            , _userID
                            , _projectID
                            , _updatedDataSet
                            , _disabledDates
                        )
                );
        }

        /// <summary>
        /// The integer time-zone value is forwarded unchanged. Any conversion of shift times
        /// happens inside the task, not here.
        /// </summary>
        public static void UpdateCallBackShifts(int _userID, int _projectID, DataSet _updatedDataSet, int _userTimeZone)
        {
            ExecuteTask
                (
                        new UpdateCallBackShiftsTask
                        (
                            ActiveBusinessTasks.Instance
                            , _userID
                            , _projectID
                            , _updatedDataSet
                            , _userTimeZone
                        )
                );
        }

        /// <summary>
        /// Mirrors UpdateCallBackShifts: same parameters, with the time-zone value forwarded
        /// untouched.
        /// </summary>
        public static void UpdateCallBackTimeSlots(int _userID, int _projectID, DataSet _updatedDataSet, int _userTimeZone)
        {
            ExecuteTask
                (
                        new UpdateCallBackTimeSlotsTask
                        (
                            ActiveBusinessTasks.Instance
                            , _userID
                            , _projectID
                            , _updatedDataSet
                            , _userTimeZone
                        )
                );
        }

        /// <summary>
        /// _tslNumber is passed to the counter task as given, with no range check in this layer.
        /// </summary>
        public static void UpdateCallBackTimeSlotCounters(int _userID, int _projectID, DataSet _updatedDataSet, int _tslNumber)
        {
            ExecuteTask
                (
                        new UpdateCallBackTimeSlotCountersTask
                        (
                            ActiveBusinessTasks.Instance
                            , _userID
                            , _projectID
                            , _updatedDataSet
                            , _tslNumber
                        )
                );
        }

        public static void UpdateFieldOptions(int _userID, int _projectID, DataSet _updatedDataSet)
        {
            ExecuteTask
                (
                    new UpdateFieldOptionsTask
                    (
                        ActiveBusinessTasks.Instance
                        , _userID
                        , _projectID
                        , _updatedDataSet
                    )
                );
        }


        static public void UpdateQuotasSchedules(int _userID, int _projectID, DataSet _updatedDataSet, int _userTimeZone)
        {
            ExecuteTask
                (
                    new UpdateQuotasSchedulesTask
                    (
                        ActiveBusinessTasks.Instance
                        , _userID
                        , _projectID
                        , _updatedDataSet
                        , _userTimeZone
                    )
                );
        }


        /// <summary>
        /// The two booleans, the stratum id list, the notification flag and the action string go to
        /// the task positionally. Swapping the two adjacent bool arguments would still compile but
        /// change behaviour, so keep the order aligned with the task's constructor.
        /// </summary>
        static public void UpdateQuotasDefinition(int _userID, int _projectID, DataSet _updatedDataSet, bool _reindexNeeded
            , bool _recomputeNeeded, List<int> _stratumsIdsForIntelligentRecompute, bool _isProjectNotificationRequired, string action)
        {
            ExecuteTask
                (
                    new UpdateQuotasDefinitionTask
                    (
                        ActiveBusinessTasks.Instance
                        , _userID
                        , _projectID
                        , _updatedDataSet
                        , _reindexNeeded
                        , _recomputeNeeded
                        , _stratumsIdsForIntelligentRecompute
                        ,   _isProjectNotificationRequired,
                        action
                    )
                );
        }

        /// <summary>
        /// Like the other single-DataSet updates, this carries no extra options beyond user,
        /// project and changes.
        /// </summary>
        static public void UpdateCaseRestrictionDefinition(int _userID, int _projectID, DataSet _updatedDataSet)
        {
            ExecuteTask
                (
                    new UpdateCaseRestrictionDefinitionTask
                    (
                        ActiveBusinessTasks.Instance
                        , _userID
                        , _projectID
                        , _updatedDataSet
                    )
                );
        }
    }
}
