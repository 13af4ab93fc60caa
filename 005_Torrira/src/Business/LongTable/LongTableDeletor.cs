/*
 * Runs a long-table deletion as a background job and reports how it ended.
 * LongTableDeletorObserver holds the table name, project database name and user under the
 * inherited lockObject, so the caller and the worker can both read them across threads.
 * LongTableDeletor reads those values in ExecuteAsyncJob and calls
 * LongTableManager.DeleteLongTable. It sets the observer's Message and Status from the result,
 * writes one task-log row through LongTableLogger, and then hands control back to the base job.
 */
using Torrira.Business.Threading;
using System;
using Torrira.Resources.ResourceManager;
using System.Web.SessionState;

namespace Torrira.Business.LongTable
{
    [Serializable]
    public class LongTableDeletorObserver : ThreadObserver
    {
        /// <summary>
        /// The constructor sets these values once; after that they are read and written only under
        /// lockObject, through the properties below.
        /// </summary>
        string currentName = string.Empty;
        string projectDBName = string.Empty;
        string currentUser = string.Empty;

        public LongTableDeletorObserver(string _currentName, string _projectDBName, string _currentUser)
        {
            currentName = _currentName;
            projectDBName = _projectDBName;
            currentUser = _currentUser;
        }


        public string CurrentName
        {
            get
            {
                lock (lockObject)
                {
                    return currentName;
                }
            }

            set
            {
                lock (lockObject)
                {
                    currentName = value;
                }
            }
        }

        public string ProjectDBName
        {
            get
            {
                lock (lockObject)
                {
                    return projectDBName;
                }
            }

            set
            {
                lock (lockObject)
                {
                    projectDBName = value;
                }
            }
        }

        public string CurrentUser
        {
            get
            {
                lock (lockObject)
                {
                    return currentUser;
                }
            }

            set
            {
                lock (lockObject)
                {
                    currentUser = value;
                }
            }
        }
    }

    [Serializable]
    public class LongTableDeletor : VxThread
    {
        int longTableId;
        /// <summary>
        /// Static, so every instance shares one ResourceManager and each new deletor overwrites it
        /// with its own. It starts out null, which is why Abort checks it.
        /// </summary>
        public static ResourceManager resManager = null;
        string language = "en";

        public LongTableDeletor(LongTableDeletorObserver _observer, HttpSessionState _sessionState, int _longTableId, ResourceManager _resManager, string _language)
            : base(_observer, _sessionState)
        {
            this.longTableId = _longTableId;
            LongTableDeletor.resManager = _resManager;
            this.language = _language;
            // The job name embeds the observer's table name and becomes the subject of the
            // task-log row written in ExecuteAsyncJob.
            this.asyncJobName = string.Format("##LT_Delete## {0}", _observer.CurrentName);
            this.sender = "##SampleMgt_LongTableManager##";
        }

        protected override void ExecuteAsyncJob()
        {
            try
            {
                observer.Message = resManager.GetStringTranslated("##Global_Starting## ...", language);
                observer.Status = ThreadStatus.Running;
                // The cast holds because the constructor only accepts a LongTableDeletorObserver.
                LongTableDeletorObserver logObserver = (LongTableDeletorObserver)observer;
                // A false return is reported as an error with its own message. A thrown exception
                // is reported by the catch block, with the exception text appended.
                if (LongTableManager.DeleteLongTable(longTableId, logObserver.ProjectDBName, logObserver.CurrentName, logObserver.CurrentUser))
                {
                    observer.Message = resManager.GetStringTranslated("##Global_Done##.", language);
                    observer.Status = ThreadStatus.Done;
                }
                else
                {
                    observer.Message = resManager.GetStringTranslated("##LT_CannotDeleteTable##.", language);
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
                // Runs on every path, so a success, a false return and an exception each produce
                // one log row. The row counts as a success only when Status reached Done.
                LongTableLogger.AddLogMessage(((LongTableDeletorObserver)observer).CurrentUser, sender, asyncJobName, observer.Message, observer.Status == ThreadStatus.Done);
                base.ExecuteAsyncJob();
            }
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Abort()
        {
            // The base abort runs first and the message is set afterwards. Without a resource
            // manager, the fixed English text is used instead.
            base.Abort();
            if (resManager != null)
            {
                observer.Message = resManager.GetStringTranslated("##Global_Aborted##.", language);
            }
            else
            {
                observer.Message = "Aborted.";
            }
        }
    }
}
