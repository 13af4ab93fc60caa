/*
 * Holds the identity shared by every queued change: project, respondent and user ids, plus a UTC
 * creation time stamped in the constructor. Subclasses implement Execute and report failures
 * through HasError and ErrorReason.
 */
using System;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Business.Respondents.ChangeManager
{
    [System.Serializable]
    public abstract class BaseChange : IChange
    {
        readonly int projectId;
        readonly string respondentId;
        readonly int userId;
        /// <summary>
        /// The constructor always replaces this MinValue initializer, so ChangeDate is the
        /// construction time.
        /// </summary>
        readonly DateTime changeDateTime = DateTime.MinValue;

        protected BaseChange(int _projectId, string _respondentId, int _userId)
        {
            projectId = _projectId;
            respondentId = _respondentId;
            userId = _userId;
            changeDateTime = DateTime.UtcNow;
        }

        public int ProjectId => projectId;
        public int UserID => userId;
        public string Respondent => respondentId;
        // returns the date when change was created
        public DateTime ChangeDate => changeDateTime;

        public bool HasError { get; set; }
        public string ErrorReason { get; set; }

        public abstract bool Execute();
    }
}
