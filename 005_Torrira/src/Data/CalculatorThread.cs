/*
 * Runs a background loop that periodically refreshes the dashboard statistics of every survey,
 * CATI, analysis and data-entry item. Start sets the pause length and launches the loop on a new
 * thread; Stop clears the shared isActive flag, which the loop checks once per pass. Each pass
 * first deletes expired agent messages, then calls CalculateProject.Start for each listed item
 * with a pause after each item. After that it updates CAPI agent totals once any CAPI item has
 * been seen. A failed pass doubles the pause until a pass completes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using DirectoryServer;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;
using Torrira.Common.Monitoring;
using Torrira.Service;


namespace Torrira.Data
{
    /// <summary>
    /// Thread in charge of recalculating regularly the information associated to all projects.
    /// </summary>
    [Serializable()]
    public class CalculatorThread : BaseBusinessClass
    {
        /// <summary>
        /// Shared with the loop: set true when StartCalculate begins and cleared by Stop; the loop
        /// exits only after finishing its current pass and sleep.
        /// </summary>
        public static bool isActive = false;
        /// <summary>
        /// Base pause in milliseconds, and also the value the backoff in StartCalculate resets to.
        /// </summary>
        public static int _delay = 1000;

        /// <summary>
        /// Constructor.
        /// </summary>

        public CalculatorThread()
        { }

        public static void Start(int _waitingdelay)
        {
            try
            {
                // Values below 1000 keep the current delay, which is 1000 by default. Each call
                // starts another loop thread that shares these static fields.
                if (_waitingdelay >= 1000)
                {
                    _delay = _waitingdelay;
                }
                Thread thread = new Thread(StartCalculate) { Name = "CalculatorThread" };
                thread.Start();
            }
            catch (Exception e)
            {
                Trace.Write(e.Message);
                BaseBusinessClass.LogException(e);
            }
        }

        private static void StartCalculate()
        {
            int _delaybeforecalculate = _delay;
            ProjectsList.ProjectInfos _projectInfos = null;
            ArrayList _arrprojects = null;
            ArrayList _arrprojectschanged = new ArrayList();
            CalculateProject _calculate = new CalculateProject();
            SessionsDefinition _Sessions = new SessionsDefinition();
            bool capiExist = false;
            isActive = true;

            while (isActive)
            {
                try
                {
                    DirectoryServerClient _dirSrvClient = BaseBusinessClass.GetWorkingDirectoryServer();
                    if (_dirSrvClient == null)
                    {
                        throw new Exception("StartCalculate : Could not get Directory Server.");
                    }

                    CleanUpAgentMessages(_dirSrvClient.SqlConnectionString);

                    try
                    {
                        _arrprojects = ProjectsList.GetProjectsList(_dirSrvClient,new uint[] {(uint)TYPE.SURVEY, (uint)TYPE.CATI , (uint)TYPE.ANALYSIS,(uint)TYPE.DATAENTRY}, false);
                        if (_arrprojects == null)
                        {
                            throw new Exception("StartCalculate : GetProjectsList() returned null.");
                        }
                    }
                    catch (Exception e)
                    {
                        VxLogger.Instance.LogError("StartCalculate : Exception in GetProjectsList(): " + e.Message);
                        throw e;
                    }

                    _arrprojectschanged.Clear();
                    for (int i = 0; i < _arrprojects.Count; i++)
                    {
                        _projectInfos = (ProjectsList.ProjectInfos)_arrprojects[i];
                        // Once any listed item is CAPI this stays true for the life of the thread,
                        // so FeedCAPIInterviewers runs after every later pass.
                        if (!capiExist)
                            capiExist = _projectInfos.IsCAPI;
                        // An item is skipped only when its status equals DISABLED and it also
                        // equals STOPPED or already has a dashboard row; all other items are
                        // recalculated without forcing.
                        if (!((_projectInfos.Status == (uint)ITEMSTATE.DISABLED) && ((_projectInfos.Status == (uint)ITEMSTATE.STOPPED) || (_calculate.ProjectExist(_projectInfos.ID)))))
                        {
                            try
                            {
                                // Sleeps the full delay after a successful update and half of it
                                // after a false result. An exception is rethrown and abandons the
                                // rest of the pass.
                                if (_calculate.Start(_projectInfos.ID, _Sessions, false))
                                {
                                    _arrprojectschanged.Add(_projectInfos.ID);
                                    Thread.Sleep(_delaybeforecalculate);
                                }
                                else
                                {
                                    Thread.Sleep(_delaybeforecalculate / 2);
                                }
                            }
                            catch (Exception e)
                            {
                                VxLogger.Instance.LogError(String.Format("StartCalculate : Exception in _calculate.Start({0}): {1}", _projectInfos.ID, e.Message));
                                throw e;
                            }
                        }
                    }

                    if (capiExist)
                        _calculate.FeedCAPIInterviewers(_dirSrvClient.CreateSystemDbClient());
                    // A completed pass resets any backoff to the base delay.
                    _delaybeforecalculate = _delay;
                }
                catch (Exception e)
                {
                    VxLogger.Instance.LogError("StartCalculate : Exception: " + e.Message);
                    BaseBusinessClass.LogException(e);
                    // With _delay 1000, consecutive failed passes sleep 2000, 4000 and then 8000
                    // ms, until a pass completes and resets the delay.
                    _delaybeforecalculate = _delaybeforecalculate * 2;
                }

                Thread.Sleep(_delaybeforecalculate);
            }
        }

        public static void Stop()
        {
            isActive = false;
        }

		/// <summary>
		/// Deletes all messages posted by agents that are older than the validity period (config. value AgentMessagingTTL)
		/// </summary>
		/// <param name="_connectionString">Connection string of the directory server database</param>
		private static void CleanUpAgentMessages(String _connectionString)
		{
			VxDbClient _dbClient = null;
			string _sql = null;
			try
			{
				_dbClient = new VxDbClient(VxDbType.MSSqlServer, _connectionString);

				if (_dbClient != null)
				{
					// TTL in hours, default 24. At 12:00 UTC with a TTL of 24, rows whose DateSent
					// is before 12:00 UTC the previous day are deleted.
					int _ttl = ((IConfiguration)ConfigService.Instance).GetInt("AgentMessagingTTL", 24);	// hours
					DateTime _minDate = DateTime.UtcNow - new TimeSpan(_ttl, 0, 0);
					_sql = "DELETE FROM [AgentMessage] WHERE [DateSent] < @dateLimit";
					VxDbParameter[] _parameters = new VxDbParameter[] { new VxDbParameter(VxDbType.MSSqlServer, "@dateLimit", _minDate) };
					_dbClient.ExecuteNonQuery(_sql, _parameters);
				}
			}
			catch (Exception e)
			{
				// Failures are logged and swallowed, so a failed cleanup does not abort the
				// statistics pass.
				VxLogger.Instance.LogError("CleanUpAgentMessages Exception", e);
			}
		}
    }
}
