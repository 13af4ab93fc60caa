/*
 * Holds one project's monitoring settings as seven integers and saves them through
 * MonitoringCfgInfoDB inside a transaction the caller supplies. Each property setter calls
 * MarkUpdated before storing its value. Loading code sets every property and then calls
 * MarkUnchanged. Insert stores the key it gets back in PrimaryKey, and Update and Delete find the
 * row from that key, so an object must be inserted or loaded before it is updated or deleted.
 */
using System;
using System.Data;

namespace Torrira.Common.Data
{

    [Serializable()]
    public class MonitoringCfgInfo : Torrira.Common.DataLayer.DataObject
    {

        private int _projectID;
        private int _nbrInterviewsToMonitor;
        private int _monitoringType;
        private int _nbrQuestionToCompletInterview;
        private int _minSessionDuration;
        private int _maxInterviewsPerDay;
        private int _modifiedBy;

        public MonitoringCfgInfo()
        {
        }

        /// <summary>
        /// Every setter in this class calls MarkUpdated without comparing values, so it is called
        /// even when the new value equals the old one.
        /// </summary>
        public int ProjectID
        {
            get
            {
                return this._projectID;
            }
            set
            {
                this.MarkUpdated();
                this._projectID = value;
            }
        }

        public int NbrInterviewsToMonitor
        {
            get
            {
                return this._nbrInterviewsToMonitor;
            }
            set
            {
                this.MarkUpdated();
                this._nbrInterviewsToMonitor = value;
            }
        }

        public int MonitoringType
        {
            get
            {
                return this._monitoringType;
            }
            set
            {
                this.MarkUpdated();
                this._monitoringType = value;
            }
        }

        public int NbrQuestionToCompletInterview
        {
            get
            {
                return this._nbrQuestionToCompletInterview;
            }
            set
            {
                this.MarkUpdated();
                this._nbrQuestionToCompletInterview = value;
            }
        }

        public int MinSessionDuration
        {
            get
            {
                return this._minSessionDuration;
            }
            set
            {
                this.MarkUpdated();
                this._minSessionDuration = value;
            }
        }

        public int MaxInterviewsPerDay
        {
            get
            {
                return this._maxInterviewsPerDay;
            }
            set
            {
                this.MarkUpdated();
                this._maxInterviewsPerDay = value;
            }
        }
        public int ModifiedBy
        {
            get
            {
                return this._modifiedBy;
            }
            set
            {
                this.MarkUpdated();
                this._modifiedBy = value;
            }
        }

        public override void Delete(IDbTransaction transaction)
        {
            MonitoringCfgInfoDB.Delete(transaction, this.PrimaryKey);
        }

        /// <summary>
        /// The key that comes back holds only ProjectID, taken from the value passed in; nothing is
        /// read back from the database.
        /// </summary>
        public override void Insert(IDbTransaction transaction)
        {
            this.PrimaryKey = MonitoringCfgInfoDB.Insert(transaction, this.ProjectID, this.NbrInterviewsToMonitor, this.MonitoringType, this.NbrQuestionToCompletInterview, this.MinSessionDuration, this.MaxInterviewsPerDay, this.ModifiedBy);
        }

        /// <summary>
        /// The row is found by PrimaryKey, not by the ProjectID property, so changing ProjectID
        /// after loading does not point the update at another row. The timestamp that
        /// MonitoringCfgInfoDB.Update returns is discarded here.
        /// </summary>
        public override void Update(IDbTransaction transaction)
        {
            MonitoringCfgInfoDB.Update(transaction, this.PrimaryKey, this.ProjectID, this.NbrInterviewsToMonitor, this.MonitoringType, this.NbrQuestionToCompletInterview, this.MinSessionDuration, this.MaxInterviewsPerDay, this.ModifiedBy);
        }

    }
}
