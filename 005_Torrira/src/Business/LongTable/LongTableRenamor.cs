/*
 * Runs a long-table rename as a background job. LongTableRenamorObserver carries the current name,
 * project database name and user, and it receives the job's status and messages. ExecuteAsyncJob
 * sets a translated starting message and then calls LongTableManager.RenameLongTable. It marks the
 * observer Done or Error, and on every path logs the outcome through LongTableLogger before
 * handing control to the base job.
 */
using System;
using Torrira.Business.Threading;
using Torrira.Resources.ResourceManager;

namespace Torrira.Business.LongTable
{
    [Serializable]
    public class LongTableRenamorObserver : ThreadObserver
    {
        private string currentName = string.Empty;

        /// <summary>
        /// Each accessor locks the inherited lockObject, so the job thread and readers of the
        /// observer see consistent values.
        /// </summary>
        public string CurrentName
        {
            get { lock (lockObject) { return currentName; } }
            set { lock (lockObject) { currentName = value; } }
        }

        private string projectDBName = string.Empty;

        public string ProjectDBName
        {
            get { lock (lockObject) { return projectDBName; } }
            set { lock (lockObject) { projectDBName = value; } }
        }

        private string currentUser = string.Empty;

        public string CurrentUser
        {
            get { lock (lockObject) { return currentUser; } }
            set { lock (lockObject) { currentUser = value; } }
        }

        public LongTableRenamorObserver(
            string _currentName,
            string _projectDBName,
            string _currentUser)
        {
            this.currentName = _currentName;
            this.projectDBName = _projectDBName;
            this.currentUser = _currentUser;
        }
    }

    [Serializable]
    public class LongTableRenamor : VxThread
    {
        private int longTableId = 0;
        private string newName = string.Empty;
        private string language = "en";
        /// <summary>
        /// This field is static, so each new LongTableRenamor replaces the manager for every
        /// instance. Abort falls back to plain text when it is null.
        /// </summary>
        public static ResourceManager resManager = null;

        public LongTableRenamor(
            LongTableRenamorObserver _observer,
                System.Web.SessionState.HttpSessionState _sessionState,
            int _longTableId,
            string _newName,
            ResourceManager _resManager,
            string _language)
            : base(_observer, _sessionState)
        {
            this.longTableId = _longTableId;
            this.newName = _newName;
            LongTableRenamor.resManager = _resManager;
            this.language = _language;
            // For example, current name "Old" and new name "New" give "##LT_Rename## (Old, New)",
            // which is later passed to the logger.
            asyncJobName = string.Format("##LT_Rename## ({0}, {1})", _observer.CurrentName, _newName);
            sender = "##SampleMgt_LongTableManager##";
        }

        protected override void ExecuteAsyncJob()
        {
            try
            {
                observer.Message = resManager.GetStringTranslated("##Global_Starting## ...", language);
                observer.Status = ThreadStatus.Running;
                LongTableRenamorObserver lrObserver = (LongTableRenamorObserver)observer;
                // A false result becomes Error with a cannot-rename message. An exception becomes
                // Error with its text appended to the translated prefix.
                bool done = LongTableManager.RenameLongTable(longTableId, newName, lrObserver.CurrentName, lrObserver.ProjectDBName, language, lrObserver.CurrentUser);
                if (done)
                {
                    observer.Message = resManager.GetStringTranslated("##Global_Done##.", language);
                    observer.Status = ThreadStatus.Done;
                }
                else
                {
                    observer.Message = resManager.GetStringTranslated("##LT_CannotRenameTable##.", language);
                    observer.Status = ThreadStatus.Error;
                }
            }
            catch (Exception ex)
            {
                observer.Message = resManager.GetStringTranslated("##Global_Error##: ", language);
                observer.Message += ex.Message;
                observer.Status = ThreadStatus.Error;
            }
            finally
            {
                // The logged success flag is true only when the status is Done. This runs on every
                // path, and base.ExecuteAsyncJob runs after it.
                LongTableLogger.AddLogMessage(((LongTableRenamorObserver)observer).CurrentUser, sender, asyncJobName,
                    observer.Message, observer.Status == ThreadStatus.Done);
                base.ExecuteAsyncJob();
            }
        }

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// The aborted message is set only after base.Abort returns, replacing whatever message the
        /// job had written.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
            if (resManager != null)
                observer.Message = resManager.GetStringTranslated("##Global_Aborted##.", language);
            else
                observer.Message = "Aborted.";
        }
    }
}
