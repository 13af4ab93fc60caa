/*
 * Reads a monitoring session from XML, builds session, comment and QA note records from it, and
 * queues them all in one PersistenceManager. PersistResultFromMonitoring loads the XML and records
 * the supervisor ID. It then walks the tree through BuildDataObjectsFromXml, which passes each
 * node to PersistCurrentNode. A MonitoringSession node creates the session record and loads the
 * project's goal and counting questions. Later Question and QANote nodes reuse the sessionID,
 * projectID and alias fields set by earlier nodes, so document order matters.
 */
using System;
using System.Data;
using System.Xml;
using Torrira.Common.Data;
using Torrira.Service;
using Torrira.Common;
using Torrira.Common.Logging;
using DirectoryServer;
using Torrira.Common.DataAccess;

namespace Torrira.Common.Monitoring
{ 
	public class ResultFromMonitoring
	{
		/// <summary>
		/// Must be assigned by the caller before the first MonitoringSession node is processed,
		/// because it is dereferenced there to find the project's SQL server.
		/// </summary>
		public DirectoryServerClient dirSrv = null;
        protected int sessionID;
		protected int projectID;
        /// <summary>
        /// Counts qualifying Question nodes for the current session and is reset to zero at each
        /// MonitoringSession node.
        /// </summary>
        protected int validQuestionsMonitoredCount;
		protected string alias;
		/// <summary>
		/// Project context is set only once per instance, from the first MonitoringSession node's
		/// ProjectID; later session nodes do not change it.
		/// </summary>
		protected bool projectContextIsSet;
		/// <summary>
		/// When it has a value, it replaces the SupervisorID attribute read from the XML;
		/// PersistResultFromMonitoring always sets it.
		/// </summary>
		protected int? supervisorUserID;

		protected IProviderFactory pf;
		protected IDbConnection connection;
		protected PersistenceManager pm;
		protected RecordedSessionInfo recordedSessionInfo;
        protected MonitoringCfgInfo monitoringGoal;
		protected MonitoringCfgInfos monitoringGoals;
        protected MonitoringCfgQuestionsThatCountInfos monitoringQuestionsThatCountList;

        /// <summary>
        /// The persistence manager is bound to the system database connection, so every record
        /// queued later uses that connection.
        /// </summary>
        public ResultFromMonitoring()
		{
			pf = ProviderFactory.Instance;
			connection = pf.GetSystemDBConnection();
			pm = new PersistenceManager();
			pm.Connection = connection;
			recordedSessionInfo = new RecordedSessionInfo();
            monitoringGoals = new MonitoringCfgInfos();

            monitoringQuestionsThatCountList = new MonitoringCfgQuestionsThatCountInfos();

            validQuestionsMonitoredCount = 0;
		}

		public void PersistCurrentNode(XmlNode node)
		{
			if (node.Name == "MonitoringSession")
			{
				if (projectContextIsSet == false)
				{
					IVxSQLServer vxSQLServer = dirSrv.GetInterviewerField(Convert.ToUInt32(node.Attributes["ProjectID"].Value)).SQLServer;
					ProviderFactory.Instance.SetProjectContext(Convert.ToInt32(node.Attributes["ProjectID"].Value), vxSQLServer);
					projectContextIsSet = true;
				}

				monitoringGoals.GetByProjectID(Convert.ToInt32(node.Attributes["ProjectID"].Value));

				if (monitoringGoals.Count == 0)
				{
					monitoringGoal = null;
				}
				else
				{
                    // Only the first goal returned for the project is used; with no goal, the
                    // session stays unqualified.
                    monitoringGoal = (MonitoringCfgInfo)monitoringGoals[0];
				}
 
				monitoringQuestionsThatCountList.GetByProjectID(Convert.ToInt32(node.Attributes["ProjectID"].Value));

				IDGenerator generator = new IDGenerator();
				generator.TableName = "RecordedMonitoringSession";

				recordedSessionInfo.SessionID = generator.NextID;
				recordedSessionInfo.ProjectID = Convert.ToInt32(node.Attributes["ProjectID"].Value);
				recordedSessionInfo.AgentUserID = Convert.ToInt32(node.Attributes["AgentID"].Value);
				recordedSessionInfo.SupervisorUserID = supervisorUserID.HasValue ? supervisorUserID.Value : Convert.ToInt32(node.Attributes["SupervisorID"].Value);
				recordedSessionInfo.MonitoringStartDateTime = Convert.ToDateTime(node.Attributes["StartTime"].Value);
				recordedSessionInfo.MonitoringEndDateTime = Convert.ToDateTime(node.Attributes["EndTime"].Value);
				// Status starts at 0 and can only be raised to 1, either by the time check below
				// or by the question count check on later Question nodes.
				recordedSessionInfo.SessionStatus = 0; //Not qualified
				validQuestionsMonitoredCount = 0;

				// If monitoring goal is not null, has been defined

				if (monitoringGoal != null)
				{
					// if the monitoring tipe is time based
					if (monitoringGoal.MonitoringType == 1)
					{
						// Compare elapsed session time to required minimum  
						TimeSpan elapsedTime = recordedSessionInfo.MonitoringEndDateTime - recordedSessionInfo.MonitoringStartDateTime;
						// The third TimeSpan argument is minutes. For example, a
						// MinSessionDuration of 15 and a session running 10:00 to 10:20 gives 20
						// minutes elapsed, which is at least 15, so the status becomes 1.
						TimeSpan minTime = new TimeSpan(0, 0, monitoringGoal.MinSessionDuration, 0, 0);

						if (TimeSpan.Compare(elapsedTime, minTime) >= 0)
						{
							recordedSessionInfo.SessionStatus = 1; // Session is qualified against the min Duration criteria
						}
					}
				}

				sessionID = recordedSessionInfo.SessionID;
				projectID = recordedSessionInfo.ProjectID;
				pm.addReference(recordedSessionInfo);
			}
			if (node.Name == "Question")
			{
				alias = node.Attributes["Alias"].Value;

                if (monitoringGoal != null)
                {
                    if (monitoringGoal.MonitoringType == 0) //Type is Completed Questions Count
                    {
                        // Check if current question qualifies
                        if (monitoringQuestionsThatCountList.Locate("QuestionAlias", alias) != -1)
                        {
                            validQuestionsMonitoredCount++;
                        } 

                        // Compare qualifying question monitoring count to Goal definition 
                        if (validQuestionsMonitoredCount >= monitoringGoal.NbrQuestionToCompletInterview)
                        {
                            recordedSessionInfo.SessionStatus = 1; // Session is qualified against the Min Comleted Questions Count criteria
                        }
                    }

                }

                // The Comment attribute must be present, or this throws; an empty comment queues
                // no record.
                if (node.Attributes["Comment"].InnerText != "")
				{
					RecordedSessionCommentsInfo result = new RecordedSessionCommentsInfo();
					result.SessionID = sessionID;
					result.ProjectID = projectID;
					result.Alias = alias;
					result.Comments = node.Attributes["Comment"].Value;
					pm.addReference(result);
				}
			}

			// A QA note is attached to the alias of the most recent Question node.
			if (node.Name == "QANote")
			{
				RecordedSessionQANotesInfo record = new RecordedSessionQANotesInfo();
				record.SessionID = sessionID;
				record.ProjectID = projectID;
				record.Alias = alias;
				record.MsgID = node.Attributes["MsgID"].Value;
				pm.addReference(record);
			}
		}

		/// <summary>
		/// Walks the tree depth-first, handling each parent before its children, so a session
		/// node's fields are set before its questions are read.
		/// </summary>
		public void BuildDataObjectsFromXml(XmlNode node)
		{
			if (node != null)
			{
				PersistCurrentNode(node);
			}

			if (node != null && node.HasChildNodes)
			{
				node = node.FirstChild;

				while (node != null)
				{
					BuildDataObjectsFromXml(node);
					node = node.NextSibling;
				}
			}
		}

		public void PersistResultFromMonitoring(string xmlSessionData, int SupervisorID, string SupervisorName)
		{
			XmlDocument document = new XmlDocument();
			// A null resolver stops external DTDs and entities from being fetched while the XML
			// loads.
			document.XmlResolver = null;
			document.LoadXml(xmlSessionData);

			supervisorUserID = SupervisorID;
			BuildDataObjectsFromXml(document.DocumentElement);
			// Nothing is handed to Persist until the whole tree is walked; a missing or malformed
			// attribute throws before this point.
			pm.Persist();
		}
	}

}
