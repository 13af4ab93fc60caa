/*
 * Static entry points that each build one respondent-related BusinessTask, owned by
 * ActiveBusinessTasks.Instance, and run it. Tasks run either synchronously with Execute or in the
 * background with ExecuteThreaded. After a synchronous run, the outcome is read from the task:
 * some methods copy values back through ref parameters or return ExecutionData, and several
 * rethrow the task's ExecutionError as a plain Exception carrying only its message. Threaded
 * variants return once the task is started and report no outcome.
 */
using Torrira.Common.DataAccessLayer;
using System;
using System.Data;
using Torrira.Business.IntegrationService.Data;
using Torrira.Common.FilterLib;

namespace Torrira.Data.BusinessProcess
{
    [Serializable]
    public class RespondentUpdater : BaseBusinessClass
    {
        /// <summary>
        /// Runs RespondentUpdateTask synchronously. On success, the task's time zone and result
        /// code replace the caller's values through the ref parameters. On failure with a recorded
        /// error, it throws. On failure without a recorded error, it returns and both ref values
        /// stay as passed in.
        /// </summary>
        public static void UpdateRespondent(int _userID, int _projectID,
                                            string _resrespondent, string _resPhone, string _resPin,
                                            ref int _resTimeZone, DateTime _resCallBackDate,
                                            ref string _resCodeResult, DataTable _responses, int _userTimeZone)
        {

            RespondentUpdateTask task = new RespondentUpdateTask(ActiveBusinessTasks.Instance,
                                                                 _userID, _projectID,
                                                                 _resrespondent, _resPhone, _resPin,
                                                                 _resTimeZone, _resCallBackDate,
                                                                 _resCodeResult, _responses,
                                                                 _userTimeZone);
            task.Execute();
            if (task.Success)
            {
                _resTimeZone = task.ResTimeZone;
                _resCodeResult = task.ResCodeResult;
                return;
            }

            if (task.ExecutionError != null)
            {
                // Only the message is carried over; the original exception's type and stack trace
                // are not.
                throw new Exception(task.ExecutionError.Message);
            }
        }

        /// <summary>
        /// Same pattern for updates arriving from the respondent service, but nothing is written
        /// back to the caller. Only a failure with a recorded error becomes an exception.
        /// </summary>
        public static void UpdateRespondentFromRespondentService(int _userId, int _projectId,
                                                                 string _resrespondent, string _resPhone, int _resTimeZone,
                                                                 DateTime _resLastCallDate, DateTime _resCallBackDate, string _resCodeResult,
                                                                 bool _resCompleted, int _collectMode, int _resLanguage,
                                                                 string _resIntervCall, int _resCallDuration, DataTable _responses, int _userTimeZone)
        {

            RespondentUpdateTaskFromRespondentService task = new RespondentUpdateTaskFromRespondentService(ActiveBusinessTasks.Instance, _userId, _projectId,
                                                                                                           _resrespondent, _resPhone, _resTimeZone, _resLastCallDate, _resCallBackDate, _resCodeResult,
                                                                                                           _resCompleted, _collectMode, _resLanguage,
                                                                                                           _resIntervCall, _resCallDuration, _responses, _userTimeZone);
            task.Execute();
            if (!task.Success)
            {
                if (task.ExecutionError != null && task.ExecutionError != null)
                {
                    throw new Exception(task.ExecutionError.Message);
                }
            }
        }

        /// <summary>
        /// Runs RespondentAssignTask synchronously over every respondent matching the filter, using
        /// the constructor without selection parameters or a browse query. The task's outcome is
        /// left on the task and is not inspected here.
        /// </summary>
        public static void AssignAllRespondents(int _userID, int _agentId, RespondentsManager.RespondentLocation _location,
                                           int _projectID, FilterDefinition _filter, int _userTimeZone, RespondentsManager.ModifLogSource _source)
        {
            RespondentAssignTask task = new RespondentAssignTask(ActiveBusinessTasks.Instance,
                                                                 _userID, _agentId, _location,
                                                                 _projectID, _filter, _userTimeZone);

            task.Execute();
        }

        /// <summary>
        /// Like AssignAllRespondents, but also hands the task its Params and the caller's browse
        /// query SQL. How these narrow the set is decided inside RespondentAssignTask.
        /// </summary>
        public static void AssignAllRespondentsToAgent(RespondentAssignTask.Params _params, String _browseRespondentSQL, int _userID, int _agentId, RespondentsManager.RespondentLocation _location, int _projectID, FilterDefinition _filter, int _userTimeZone, RespondentsManager.ModifLogSource _source)
        {
            RespondentAssignTask task = new RespondentAssignTask(ActiveBusinessTasks.Instance,
                                                                 _userID, _agentId, _location,
                                                                 _projectID, _filter, _userTimeZone,
                                                                 _params, _browseRespondentSQL);

            task.Execute();
        }

        /// <summary>
        /// Same shape as AssignAllRespondentsToAgent, using RespondentPreAssignTask and its own
        /// Params type.
        /// </summary>
        public static void PreAssignAllRespondentsToAgent(RespondentPreAssignTask.Params _params, String _browseRespondentSQL, int _userID, int _agentId, RespondentsManager.RespondentLocation _location, int _projectID, FilterDefinition _filter, int _userTimeZone, RespondentsManager.ModifLogSource _source)
        {
            RespondentPreAssignTask task = new RespondentPreAssignTask(ActiveBusinessTasks.Instance,
                                                                 _userID, _agentId, _location,
                                                                 _projectID, _filter, _userTimeZone,
                                                                 _params, _browseRespondentSQL);

            task.Execute();
        }

        /// <summary>
        /// Convenience overload that records the change source as ModifLogSource.Unknown.
        /// </summary>
        public static void DeleteRespondent(int _userID, int _projectID, String _resrespondent, bool _resetOnly)
        {
            DeleteRespondent(_userID, _projectID, _resrespondent, _resetOnly, RespondentsManager.ModifLogSource.Unknown);
        }

        /// <summary>
        /// Runs a filter-based RespondentDeleteTask synchronously. DeleteAllRespondentThreaded
        /// below builds the same task but returns as soon as it has started in the background.
        /// </summary>
        public static void DeleteAllRespondent(int _userID, int _projectID, FilterDefinition _filter, int _userTimeZone, RespondentsManager.ModifLogSource _source)
        {
            RespondentDeleteTask task = new RespondentDeleteTask(ActiveBusinessTasks.Instance,
                                                                 _userID, _projectID, _filter, _userTimeZone);

            task.Execute();
        }

        /// <summary>
        /// Passes the single respondent key, the _resetOnly flag and the change source to
        /// RespondentDeleteTask, and waits for it to finish.
        /// </summary>
        public static void DeleteRespondent(int _userID, int _projectID, String _resrespondent, bool _resetOnly, RespondentsManager.ModifLogSource _source)
        {
            RespondentDeleteTask task = new RespondentDeleteTask(ActiveBusinessTasks.Instance,
                                        _userID, _projectID, _resrespondent, _resetOnly, _source);

            task.Execute();
        }
        public static void DeleteAllRespondentThreaded(int _userID, int _projectID, FilterDefinition _filter, int _userTimeZone, RespondentsManager.ModifLogSource _source)
        {
            RespondentDeleteTask task = new RespondentDeleteTask(ActiveBusinessTasks.Instance,
                                                                 _userID, _projectID, _filter, _userTimeZone);

            task.ExecuteThreaded();
        }

        /// <summary>
        /// Anonymizes one respondent synchronously. AnonymizeAllRespondentThreaded uses the
        /// filter-based constructor and runs in the background instead.
        /// </summary>
        public static void AnonymizeRespondent(int userID, int projectID, String resrespondent, RespondentsManager.ModifLogSource source)
        {
            RespondentAnonymizeTask task = new RespondentAnonymizeTask(ActiveBusinessTasks.Instance,
                                                                       userID, projectID, resrespondent, source);

            task.Execute();
        }

        public static void AnonymizeAllRespondentThreaded(int userID, int projectID, FilterDefinition filter, int userTimeZone, RespondentsManager.ModifLogSource source)
        {
            RespondentAnonymizeTask task = new RespondentAnonymizeTask(ActiveBusinessTasks.Instance,
                                                                       userID, projectID, filter, userTimeZone, source);

            task.ExecuteThreaded();
        }

        /// <summary>
        /// Starts RespondentUnflagTask over the filtered respondents and returns without waiting.
        /// </summary>
        public static void UnflagRespondentThreaded(int _userID, int _projectID, FilterDefinition _filter, int _userTimeZone, RespondentsManager.ModifLogSource _source)
        {
            RespondentUnflagTask task = new RespondentUnflagTask(ActiveBusinessTasks.Instance,
                                                                 _userID, _projectID, _filter, _userTimeZone);

            task.ExecuteThreaded();
        }


        /// <summary>
        /// The (string) cast on null makes the compiler pick the constructor overload that takes a
        /// respondent key string. That task then runs in the background.
        /// </summary>
        public static void DeleteAllRespondents(int _userID, int _projectID, RespondentsManager.ModifLogSource _source)
        {
            RespondentDeleteTask task = new RespondentDeleteTask(ActiveBusinessTasks.Instance,
            _userID, _projectID, (string)null, false, _source);

            task.ExecuteThreaded();
        }

        /// <summary>
        /// Runs AddRespondentToDNCTask synchronously, throws if the task recorded an error, and
        /// otherwise returns its ExecutionData string. The next overload differs only by passing a
        /// source string to the task.
        /// </summary>
        public static String AddRespondentToDNC(int _userID, int _contextId, int _projectID, string _resRespondent)
        {
            AddRespondentToDNCTask task = new AddRespondentToDNCTask(ActiveBusinessTasks.Instance,
            _userID, _contextId, _projectID, _resRespondent);

            task.Execute();
            if (task.ExecutionError != null)
            {
                throw new Exception(task.ExecutionError.Message);
            }
            return task.ExecutionData;
        }
        public static String AddRespondentToDNC(int _userID, int _contextId, int _projectID, string _resRespondent, string _source)
        {
            AddRespondentToDNCTask task = new AddRespondentToDNCTask(ActiveBusinessTasks.Instance,
            _userID, _contextId, _projectID, _resRespondent, _source);

            task.Execute();
            if (task.ExecutionError != null)
            {
                throw new Exception(task.ExecutionError.Message);
            }
            return task.ExecutionData;
        }

        /// <summary>
        /// Runs RespondentUpdateStateTask synchronously with the caller's selection Params and
        /// browse query, rethrows any recorded error, and returns the task's ExecutionData. A null
        /// or empty browse query makes the task's update step change nothing.
        /// </summary>
        public static String UpdateRespondentsState(RespondentUpdateStateTask.Params _params, int _userID, int _projectID, string _browseRespondentSQL, FilterDefinition filter, int _userTimeZone, RespondentsManager.ModifLogSource _source)
        {
            RespondentUpdateStateTask task = new RespondentUpdateStateTask(ActiveBusinessTasks.Instance,
                                                                           _userID, _projectID, _userTimeZone, _params,
                                                                           _browseRespondentSQL, filter,_source);
            task.Execute();
            if (task.ExecutionError != null)
            {
                throw new Exception(task.ExecutionError.Message);
            }
            return task.ExecutionData;
        }
    }
}
