/*
 * Holds one recorded monitoring session: session, project, agent and supervisor IDs, the agent and
 * supervisor names, the monitoring start and end times, a status, and two int flags for comments
 * and QA notes. Every setter except ProjectName flags the object as updated. Insert and Update
 * pass only the IDs, the two times in UTC and the status to RecordedSessionInfoDB. The names,
 * HasComment, HasQANotes and ProjectName are therefore not written by these calls.
 */
using System;
using System.Data;
using Torrira.Common.DataLayer;

namespace Torrira.Common.Data
{
    [Serializable]
    public class RecordedSessionInfo : DataObject
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RecordedSessionInfo()
        { }

        private int _sessionID;
        public int SessionID
        {
            get
            {
                return _sessionID;
            }
            set
            {
                MarkUpdated();
                _sessionID = value;
            }
        }

        private int _projectID;
        public int ProjectID
        {
            get
            {
                return _projectID;
            }
            set
            {
                MarkUpdated();
                _projectID = value;
            }
        }

        private int _agentUserID;
        public int AgentUserID
        {
            get
            {
                return _agentUserID;
            }
            set
            {
                MarkUpdated();
                _agentUserID = value;
            }
        }

        private string _agentFullName;
        public string AgentFullName
        {
            get { return _agentFullName; }
            set
            {
                MarkUpdated();
                _agentFullName = value;
            }
        }

        private int _supervisorUserID;
        public int SupervisorUserID
        {
            get { return _supervisorUserID; }
            set
            {
                MarkUpdated();
                _supervisorUserID = value;
            }
        }

        private string _supervisorFullName;
        public string SupervisorFullName
        {
            get { return _supervisorFullName; }
            set
            {
                MarkUpdated();
                _supervisorFullName = value;
            }
        }

        private DateTime _monitoringStartDateTime;
        public DateTime MonitoringStartDateTime
        {
            get { return _monitoringStartDateTime; }
            set
            {
                MarkUpdated();
                _monitoringStartDateTime = value;
            }
        }

        private DateTime _monitoringEndDateTime;
        public DateTime MonitoringEndDateTime
        {
            get { return _monitoringEndDateTime; }
            set
            {
                MarkUpdated();
                _monitoringEndDateTime = value;
            }
        }

        private int _sessionStatus;
        public int SessionStatus
        {
            get
            {
                return _sessionStatus;
            }
            set
            {
                MarkUpdated();
                _sessionStatus = value;
            }
        }

        private int _hasComment;
        public int HasComment
        {
            get
            {
                return _hasComment;
            }
            set
            {
                MarkUpdated();
                _hasComment = value;
            }
        }
        
        private int _hasQANotes;
        public int HasQANotes
        {
            get
            {
                return _hasQANotes;
            }
            set
            {
                MarkUpdated();
                _hasQANotes = value;
            }
        }

        private string _projectName;
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            // This is the only setter without MarkUpdated, so assigning ProjectName alone leaves
            // the object's state as it was.
            set
            {
                _projectName = value;
            }
        }

        //-----------------------------------------------------
        // DataObject members
        //-----------------------------------------------------

        public override void Delete(IDbTransaction transaction)
        {
            // Passes only PrimaryKey, so the key must already be set before Delete runs.
            RecordedSessionInfoDB.Delete(transaction, PrimaryKey);
        }

        public override void Insert(IDbTransaction transaction)
        {
            // The object keeps whatever key RecordedSessionInfoDB.Insert returns, and Update and
            // Delete hand that key back. ToUniversalTime treats a time of local or unspecified
            // kind as local: on a machine at UTC+2, 10:00 becomes 08:00, while a time already
            // marked UTC passes through unchanged.
            PrimaryKey = RecordedSessionInfoDB.Insert(transaction,
                                   SessionID ,
                                   ProjectID ,
                                   AgentUserID ,
                                   SupervisorUserID , 
                                   MonitoringStartDateTime.ToUniversalTime() , 
                                   MonitoringEndDateTime.ToUniversalTime() , 
                                   SessionStatus );
        }

        public override void Update(IDbTransaction transaction)
        {
            // Passes the same fields with the same UTC conversion as Insert, and the row is found
            // through PrimaryKey.
            RecordedSessionInfoDB.Update(transaction, 
                                   PrimaryKey,
                                   SessionID ,
                                   ProjectID ,
                                   AgentUserID , 
                                   SupervisorUserID , 
                                   MonitoringStartDateTime.ToUniversalTime() , 
                                   MonitoringEndDateTime.ToUniversalTime() , 
                                   SessionStatus );
        }
    }
}
