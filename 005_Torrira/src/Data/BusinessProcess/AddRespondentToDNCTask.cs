using System;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Adds the phone of a respondent to the do-not-call list of the context. Its execution data
    /// is the phone added.
    /// </summary>
    [Serializable]
    public class AddRespondentToDNCTask : BusinessTask
    {
        private readonly int contextId;
        private readonly string resRespondent;
        private readonly string source;

        #region Methods

        /// <summary>
        /// The phone goes into the list once, dated now, with registration date 0 as the list's
        /// own entries have, so clearing entries older than some months keeps it; the respondent's
        /// modification log tells who added it from where.
        /// </summary>
        protected override void TaskProcess()
        {
            VxDbClient projectClient = CreateProjectDbClient(projectId);
            string phone = Convert.ToString(projectClient.RetrieveScalar("SELECT ResPhone FROM Respondent WHERE ResRespondent = @ResRespondent",
                new VxDbParameter(VxDbType.Text, "@ResRespondent", resRespondent)));

            CreateSystemDbClient().ExecuteNonQuery("IF NOT EXISTS (SELECT * FROM DoNotCallList WHERE ContextId = @ContextId AND Phone = @Phone) "
                + "INSERT INTO DoNotCallList (ContextId, Phone, CreatedOn, RegistrationDate) VALUES (@ContextId, @Phone, GETUTCDATE(), 0)",
                new VxDbParameter(VxDbType.Int, "@ContextId", contextId),
                new VxDbParameter(VxDbType.Text, "@Phone", phone));

            RespondentsManager.WriteRespondentModifLog(resRespondent, RespondentsManager.RespondentModifLogAction.Update, "DoNotCallList", phone, "",
                source, userId, DateTime.UtcNow, projectClient);
            executionData = phone;
        }

        #endregion

        #region Constructors

        public AddRespondentToDNCTask(ActiveBusinessTasks _owner, int _userId, int _contextId, int _projectId, string _resRespondent)
            : this(_owner, _userId, _contextId, _projectId, _resRespondent, RespondentsManager.ModifLogSource.Unknown.ToString())
        {
        }

        public AddRespondentToDNCTask(ActiveBusinessTasks _owner, int _userId, int _contextId, int _projectId, string _resRespondent, string _source)
            : base(_owner, _userId, _projectId)
        {
            contextId = _contextId;
            resRespondent = _resRespondent;
            source = _source;
        }

        #endregion

        public override string Title
        {
            get { return "##BusinessProcess_AddRespondentToDoNotCallList##"; }
        }
    }
}
