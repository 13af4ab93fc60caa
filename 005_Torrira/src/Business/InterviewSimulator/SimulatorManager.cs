/*
 * Holds the process-wide table of interview simulations and the entry points that read, start,
 * abort and clear them. It also wraps SimulationInfosHelper for building and editing simulation
 * requests. Every access to the shared SimulationDictionary goes through one static lock, so the
 * add and remove events the dictionary raises also run while that lock is held. The event handlers
 * write a task record to the system database through the sp_LogCCTask stored procedure and post
 * inbox messages to the sessions tied to a simulation. Inactive entries are dropped either at once
 * by CleanUpSimulation or after a grace sweep in CleauUpSimulations.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using SimulationRequest.xml;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Interview.Simulation;
using Torrira.Service;
using Torrira.Web.Messaging;

namespace Torrira.Business.InterviewSimulator
{
    public class SimulatorManager
    {

        /// <summary>
        /// Declared above simulations because static field initializers run in text order;
        /// InitSimulation locks this object, and lock on a null reference throws
        /// ArgumentNullException.
        /// </summary>
        static object simulationsLock = new object();

        /// <summary>
        /// InitSimulation assigns this field itself and returns the same instance, so the handlers
        /// are wired once, when the type initializes.
        /// </summary>
        private static SimulationDictionary simulations = InitSimulation();

        /// <summary>
        /// Returns the dictionary's positional status array, or null when the project has no entry.
        /// </summary>
        public static object[] GetSimulationStatus(int _projectId, int _userId, bool _isAdmin)
        {
            lock (simulationsLock)
            {
                if (simulations != null)
                {
                    return simulations.GetSimulationStatus(_projectId, _userId, _isAdmin);
                }
            }
            return null;
        }

        /// <summary>
        /// OnAdd runs under the lock, so its database log and inbox messages finish before another
        /// caller can touch the table; throws if the project already has a running or paused
        /// simulation.
        /// </summary>
        public static void AddItem(int _key, UserSimulation _value)
        {
            lock (simulationsLock)
            {
                if (simulations != null)
                {
                    simulations.AddItem(_key, _value);
                }
            }
        }

        public static bool ContainsKey(int _key)
        {
            lock (simulationsLock)
            {
                if (simulations != null)
                {
                    return simulations.ContainsKey(_key);
                }
            }
            return false;
        }

        public static bool HasActiveSimulation(int _key)
        {
            lock (simulationsLock)
            {
                if (simulations != null)
                {
                    return simulations.HasActiveSimulation(_key);
                }
            }
            return false;
        }

        /// <summary>
        /// Registers the caller's session for the end notice, then asks the observer to abort; the
        /// notice is sent later, when the entry is removed.
        /// </summary>
        public static void AbortSimulation(int _projectId, HttpSessionState _session)
        {
            lock (simulationsLock)
            {
                if (simulations != null)
                {
                    simulations.AbortSimulation(_projectId, _session);
                }
            }
        }

        public static void CleanUpSimulation(int _projectId)
        {
            lock (simulationsLock)
            {
                if (simulations != null)
                {
                    simulations.CleanUpSimulation(_projectId);
                }
            }
        }
        /// <summary>
        /// Called from the field initializer while the field is still null, so the new dictionary
        /// gets OnAdd and OnRemove attached here.
        /// </summary>
        private static SimulationDictionary InitSimulation()
        {
            lock (simulationsLock)
            {
                if (simulations == null)
                {

                    simulations = new SimulationDictionary();
                    simulations.OnAddEvent += OnAdd;
                    simulations.OnRemoveEvent += OnRemove;

                }
                return simulations;
            }
        }

        /// <summary>
        /// Removes inactive simulations over two sweeps: the first sweep that finds an entry
        /// neither running nor paused sets its CanRemove flag, and a later sweep removes it. A
        /// finished simulation therefore stays readable through GetSimulationStatus for at least
        /// one sweep. Entries with a null value or a null observer are never removed here.
        /// </summary>
        public static void CleauUpSimulations()
        {
            lock (simulationsLock)
            {
                try
                {
                    if (simulations != null && simulations.Count > 0)
                    {
                        // Keys are gathered first because removing from a Dictionary while
                        // enumerating it throws InvalidOperationException.
                        List<int> _itemToRemove = new List<int>();
                        foreach (var item in simulations)
                        {
                            var _item = item.Value;
                            if (_item != null && _item.Observer != null &&
                                _item.Observer.Status != SimulationStatus.InProgress && _item.Observer.Status != SimulationStatus.InPause
                                )
                            {
                                if (_item.CanRemove)
                                {
                                    _itemToRemove.Add(item.Key);
                                }
                                else
                                {
                                    _item.CanRemove = true;
                                }
                            }
                        }

                        foreach (var key in _itemToRemove)
                        {
                            if (simulations.ContainsKey(key))
                            {
                                simulations.RemoveItem(key);
                            }
                        }
                        _itemToRemove = null;
                    }

                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown, so a sweep never passes an exception
                    // to its caller.
                    VxLogger.Instance.LogError("Exception in SimulatorManager::CleauUpSimulations: " + ex.ToString());
                }
            }
        }

        public static SimulationRequest.xml.SimulationInfos GetSimulationRequest(int _projectId, string _language)
        {
            return SimulationInfosHelper.GenerateRequest(_language, _projectId);
        }

        /// <summary>
        /// Prefers the request stored as XML. Parse errors are swallowed, and a missing or
        /// variable-less result falls back to a freshly generated default request for the project
        /// in the given language.
        /// </summary>
        public static SimulationRequest.xml.SimulationInfos GetSimulationRequest(int _projectId, string _language, string _xml, bool _variablesOnly)
        {
            SimulationInfos ri = null;
            try
            {
                ri = GetSimulationRequest(_xml, _variablesOnly);
            }
            catch (Exception)
            {
            }

            if (ri == null || ri.Variables.Count <= 0)
            {
                ri = GetSimulationRequest(_projectId, _language);
            }
            return ri;
        }

        /// <summary>
        /// Null or empty XML yields null; otherwise the flag chooses between a variables-only
        /// document and a full request.
        /// </summary>
        public static SimulationInfos GetSimulationRequest(string _xml, bool _variablesOnly)
        {
            SimulationInfos ri = null;
            if (!string.IsNullOrEmpty(_xml))
            {
                if (_variablesOnly)
                {
                    ri = SimulationInfosHelper.GenerateRequestFromVariablesXml(_xml);
                }
                else
                {
                    ri = SimulationInfosHelper.GenerateRequestFromXml(_xml);
                }
            }
            return ri;
        }

        public static SimulationInfos GetSimulationRequest(string _xml)
        {
            return GetSimulationRequest(_xml, false);
        }

        public static DataSet GetVariableCodes(SimulationRequest.xml.SimulationInfos _request, string _variableName)
        {
            return SimulationInfosHelper.GetDataSourceForVariable(_request, _variableName);
        }

        /// <summary>
        /// Writes one line per variable in the form name=code=share;code=share; with each share in
        /// invariant two-decimal form, e.g. Q1=1=50.00;2=50.00; for a variable with two even codes.
        /// </summary>
        public static string GetAnswerDistribution(SimulationRequest.xml.SimulationInfos _request)
        {
            StringBuilder answerDistribution = new StringBuilder();
            foreach (Variable var in _request.Variables.VariableCollection)
            {
                answerDistribution.AppendFormat("{0}=", var.Name);
                foreach (Code cd in var.Codes.CodeCollection)
                {
                    answerDistribution.AppendFormat("{0}={1};", cd.Name, cd.Distribution.ToString("N2", System.Globalization.CultureInfo.InvariantCulture));
                }
                answerDistribution.AppendLine();
            }
            return answerDistribution.ToString();
        }


        public static void UpdateCodeDistribution(SimulationRequest.xml.SimulationInfos _request, string _variable, string _code, double _newDistribution)
        {
            SimulationInfosHelper.UpdateVariable(_request, _variable, _code, _newDistribution);
        }

        /// <summary>
        /// Balances the variable in place and returns true if any share changed, which tells the
        /// caller the entered shares did not total 100.
        /// </summary>
        public static bool VerifyDistribution(SimulationRequest.xml.SimulationInfos _request, string _variable)
        {
            return SimulationInfosHelper.AjustVariableDistribution(_request, _variable);
        }

        public static void ResetVariableDistribution(SimulationRequest.xml.SimulationInfos _request, string _variable)
        {
            SimulationInfosHelper.ResetVariableCodeDistribution(_request, _variable);
        }

        public static void ResetAllVariablesDistribution(SimulationRequest.xml.SimulationInfos _request)
        {
            foreach (Variable var in _request.Variables.VariableCollection)
            {
                ResetVariableDistribution(_request, var.Name);
            }
        }

        public static void ClearDistribution(SimulationRequest.xml.SimulationInfos _request, string _variable)
        {
            SimulationInfosHelper.ClearVariableDistribution(_request, _variable);
        }


        /// <summary>
        /// Logs the end of a simulation, marking success only for Finished and aborted only for
        /// Aborted, and records any observer error text as the task result. An inbox message is
        /// built only for Finished, Error or Aborted, and it goes to every session registered with
        /// the simulation. Exceptions are logged and swallowed, so RemoveItem still removes the
        /// entry afterwards.
        /// </summary>
        private static void OnRemove(object sender, SimulatorEventArgs e)
        {
            try
            {
                string simulationResult = "";
                if (!String.IsNullOrEmpty(e.SimulationObserver.Observer.ErrorMessage))
                {
                    simulationResult += e.SimulationObserver.Observer.ErrorMessage;
                }
                LogTask(e.SimulationObserver.UserId, e.SimulationObserver.Observer.ProjectId, string.Format("##InterviewSimulation_SimulationEnded## '{0}'.", e.SimulationObserver.ProjectName), "##Global_InterviewSimulation##", DateTime.Now, DateTime.Now, e.SimulationObserver.Observer.Status == SimulationStatus.Finished, e.SimulationObserver.Observer.Status == SimulationStatus.Aborted, simulationResult);

                SessionInBoxMessage mess = null;

                if (e.SimulationObserver.Observer.Status == SimulationStatus.Finished)
                {
                    mess = new SessionInBoxMessage("##Global_InterviewSimulation##", string.Format("##InterviewSimulation_SimulationEnded## '{0}'.", e.SimulationObserver.ProjectName), "##Global_TaskSuccess##.");
                }
                else if (e.SimulationObserver.Observer.Status == SimulationStatus.Error)
                {
                    mess = new SessionInBoxMessage("##Global_InterviewSimulation##", string.Format("##InterviewSimulation_SimulationEnded## '{0}'.", e.SimulationObserver.ProjectName), string.Format("##Global_TaskFailed##: {0} ", simulationResult));
                }
                else if (e.SimulationObserver.Observer.Status == SimulationStatus.Aborted)
                {
                    mess = new SessionInBoxMessage("##Global_InterviewSimulation##", string.Format("##InterviewSimulation_SimulationEnded## '{0}'.", e.SimulationObserver.ProjectName), "##Global_TaskAborted##.");
                }
                if (mess != null)
                {
                    foreach (KeyValuePair<string, HttpSessionState> s in e.SimulationObserver.Sessions)
                    {
                        SessionInBoxServer.AddNewMessage(s.Value, mess);
                    }
                }
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError("Exception in SimulatorManager::OnRemove: " + ex.ToString());
            }

        }

        /// <summary>
        /// Logs the start as a successful task and sends a start notice to each session already
        /// registered with the simulation; failures are caught, so AddItem still stores the value.
        /// </summary>
        private static void OnAdd(object sender, SimulatorEventArgs e)
        {
            try
            {
                LogTask(e.SimulationObserver.UserId, e.SimulationObserver.Observer.ProjectId, string.Format("##InterviewSimulation_SimulationStarted## '{0}'.", e.SimulationObserver.ProjectName), "##Global_InterviewSimulation##", DateTime.Now, DateTime.Now, true, false, "");
                foreach (KeyValuePair<string, HttpSessionState> s in e.SimulationObserver.Sessions)
                {
                    SessionInBoxServer.AddNewMessage(s.Value.SessionID, new SessionInBoxMessage("##Global_InterviewSimulation##", string.Format("##InterviewSimulation_SimulationStarted## '{0}'.", e.SimulationObserver.ProjectName), ""));

                }
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError("Exception in SimulatorManager::OnAdd: " + ex.ToString());
            }

        }

        /// <summary>
        /// Records a parameter save as a completed task and posts the notice through the
        /// AddNewMessage overload that takes no session.
        /// </summary>
        public static void LogParametersChanges(int _userId, int _projectId, string _projectName)
        {
            try
            {
                LogTask(_userId, _projectId, string.Format("##InterviewSimulation_ParameterSaved## '{0}'.", _projectName), "##Global_InterviewSimulation##", DateTime.Now, DateTime.Now, true, false, "");
                SessionInBoxServer.AddNewMessage(new SessionInBoxMessage("##Global_InterviewSimulation##", string.Format("##InterviewSimulation_ParameterSaved## '{0}'.", _projectName), ""));

            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError("Exception in SimulatorManager::LogParametersChanges: " + ex.ToString());
            }
        }

        /// <summary>
        /// Writes one row through sp_LogCCTask, tagged with the machine name and the app domain
        /// name. Both timestamps are stored in UTC and a null result becomes an empty string.
        /// Database errors are logged rather than thrown, and the client is disposed whether or not
        /// the call succeeds.
        /// </summary>
        private static void LogTask(int _userId, int _projectId, string _taskTitle, string _taskClassName, DateTime _createdOn, DateTime _terminatedOn, bool _success, bool _aborted, string _executionData)
        {

            VxDbClient systemDb = null;
            try
            {
                systemDb = CreateSystemDbClient();
                string appName = AppDomain.CurrentDomain.FriendlyName;
                string machineName = System.Environment.MachineName;
                VxDbParameter[] paramsArray = new VxDbParameter[]
                {
                    new VxDbParameter(VxDbType.MsdeSql,"@machineName",machineName),
                    new VxDbParameter(VxDbType.MsdeSql,"@applicationName",appName),
                    new VxDbParameter(VxDbType.MsdeSql,"@userId",_userId),
                    new VxDbParameter(VxDbType.MsdeSql,"@projectId",_projectId),
                    new VxDbParameter(VxDbType.MsdeSql,"@taskTitle",_taskTitle),
                    new VxDbParameter(VxDbType.MsdeSql,"@taskClassName",_taskClassName),
                    new VxDbParameter(VxDbType.MsdeSql,"@createdOn",_createdOn.ToUniversalTime()),
                    new VxDbParameter(VxDbType.MsdeSql,"@terminatedOn",_terminatedOn.ToUniversalTime()),
                    new VxDbParameter(VxDbType.MsdeSql,"@success",_success),
                    new VxDbParameter(VxDbType.MsdeSql,"@aborted",_aborted),
                    new VxDbParameter(VxDbType.MsdeSql,"@taskResult", _executionData ?? "")
                };
                systemDb.ExecuteStoredProc("sp_LogCCTask", paramsArray);
            }
            catch (Exception ex)
            {
                VxLogger.Instance.LogError("Exception in SimulatorManager::LogTask: " + ex.ToString());
            }
            finally
            {
                if (systemDb != null)
                {
                    systemDb.Dispose();
                    systemDb = null;
                }
            }
        }


        /// <summary>
        /// Builds a client on the system database of the primary SQL server that the directory
        /// service reports.
        /// </summary>
        private static VxDbClient CreateSystemDbClient()
        {
            DirectoryServer.VxSQLServer sqlServer = (DirectoryServer.VxSQLServer)DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue).GetPrimarySqlServer();
            string cs = sqlServer.SqlServer.GetConnectionString(sqlServer.SystemDatabase, true);
            return new VxDbClient(VxDbType.MsdeSql, cs);

        }




    }
}
