/*
 * Records per-user sync status for one CAMI module in the project's CAMI_Assignation table. Each
 * mark call sends a single SQL batch that updates the row for that user and module, and inserts
 * one when nothing was updated. Unmark deletes the row, and the checks count rows that have
 * success status. Values are formatted straight into the SQL text with single quotes doubled by
 * EscapeSql, and the module id comes from the constructor.
 */
using System;
using System.Linq;
using System.Text;

using System.Data;
using DirectoryServer;
using DirectoryServer.ProjectManagement;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.Project.CamiProject
{
    [Serializable]
    public class CamiAssignation : BaseBusinessClass
    {
        private VxDbClient projDb;
        private uint moduleId;

        /// <summary>
        /// This constructor leaves moduleId at 0, so every query from this instance filters on
        /// module 0.
        /// </summary>
        public CamiAssignation(uint _projectId)
        {
            projDb = BaseBusinessClass.CreateProjectDbClient(_projectId);
        }

        public CamiAssignation(ProjectDeploymentCAMI _cami)
        {
            projDb = BaseBusinessClass.CreateProjectDbClient((int)_cami.ProjectContainer.ID);
            moduleId = _cami.ID;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null, and string.Format turns it into an empty string.
        /// </summary>
        private static string EscapeSql(string _value)
        {
            return _value == null ? null : _value.Replace("'", "''");
        }

        public void MarkAsSync(string _userId)
        {
            // The update runs first; @@ROWCOUNT = 0 means no row existed, so the insert adds one
            // with userType 0. Sending both in one batch avoids a separate existence query.
            var query = string.Format(@"UPDATE CAMI_Assignation
SET syncStatus = {0}
WHERE userId = '{1}' AND moduleId = {2}

IF @@ROWCOUNT = 0
BEGIN
  INSERT INTO CAMI_Assignation
  ( userType,
    userId ,
    syncStatus,
    moduleId )
  VALUES 
  ( 0 ,
    '{1}' ,
    {0},
    {2} )
END", (int)SyncStatus.Success, EscapeSql(_userId), moduleId);

            projDb.ExecuteNonQuery(query);
        }

        public void UnMarkAsSync(string _userId)
        {
            var query = string.Format("DELETE CAMI_Assignation WHERE userId = '{0}' AND moduleId = {1}", EscapeSql(_userId), moduleId);
            projDb.ExecuteNonQuery(query);
        }

        public bool IsMarkAsSync(string _userId)
        {
            var query = string.Format("SELECT COUNT(assignationId) from CAMI_Assignation WHERE userId = '{0}' AND syncStatus = {1} AND moduleId = {2}", EscapeSql(_userId), (int)SyncStatus.Success, moduleId);
            // COUNT returns an int, which the cast unboxes; any matching row gives true.
            return (int)projDb.RetrieveScalar(query) > 0;
        }

        public bool IsQuestionnaireSent
        {
            get
            {
                // The questionnaire's sent state is stored as an ordinary assignation row under
                // the reserved userId QUEST.
                var query = string.Format("SELECT COUNT(assignationId) from CAMI_Assignation WHERE userId = 'QUEST' AND syncStatus = {0} AND moduleId = {1}", (int)SyncStatus.Success, moduleId);
                return (int)projDb.RetrieveScalar(query) > 0;
            }
            set
            {
                if (value)
                    MarkAsSync("QUEST");
                else
                    UnMarkAsSync("QUEST");
            }
        }

        public void MarkAsError(string _userId)
        {
            var query = string.Format(@"UPDATE CAMI_Assignation
SET syncStatus = {0} 
WHERE userId = '{1}' AND moduleId = {2}
IF @@ROWCOUNT = 0
BEGIN
INSERT INTO CAMI_Assignation
( userType,
userId, 
syncStatus, 
moduleId ) 
VALUES 
( 0 ,
'{1}' ,
{0},
{2} )
END ", (int)SyncStatus.Error, EscapeSql(_userId), moduleId);

            projDb.ExecuteNonQuery(query);
        }

        public void MarkAsSync(DataTable _respondents)
        {
            ChangeSyncStatus(_respondents, SyncStatus.Success);
        }

        public void MarkAsError(DataTable _respondents)
        {
            ChangeSyncStatus(_respondents, SyncStatus.Error);            
        }

        /// <summary>
        /// Builds one batch with an update-or-insert per respondent, filtered by userId and
        /// module. New rows get userType 1 and the requested status. An
        /// empty table runs nothing.
        /// </summary>
        private void ChangeSyncStatus(DataTable _respondents, SyncStatus _status)
        {
            // The status is concatenated in here; {0} and {1} stay as placeholders that are filled
            // per respondent below.
            var insertQuery = @"UPDATE CAMI_Assignation
SET syncStatus = " + ((int)_status).ToString() + @" 
WHERE userId = '{0}' AND moduleId = {1}
IF @@ROWCOUNT = 0 
BEGIN 

INSERT INTO CAMI_Assignation 
( userType,
userId ,
syncStatus,
moduleId ) 
VALUES 
( 1 ,
'{0}' ,
" + ((int)_status).ToString() + @",
{1} ) 

END ";

            StringBuilder batchQuery = new StringBuilder();
            foreach (DataRow respondentRow in _respondents.Rows)
            {
                // Each row's ResRespondent value becomes the userId. Two rows give two
                // update-or-insert blocks, joined by line breaks and sent in one call.
                batchQuery.Append(string.Format(insertQuery, EscapeSql(respondentRow["ResRespondent"].ToString()), moduleId) + "\r\n ");
            }
            if (batchQuery.Length > 0)
                projDb.ExecuteNonQuery(batchQuery.ToString());
        }


        /// <summary>
        /// Builds the stats object with its default constructor; no query is run.
        /// </summary>
        public AssignationStats GetStats()
        {
            return new AssignationStats();
        }
    }
}
