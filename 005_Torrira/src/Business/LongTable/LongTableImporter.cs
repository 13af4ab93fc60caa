/*
 * Imports rows from an ILongTableReader into a newly created long table as a background job.
 * ExecuteAsyncJob reads the column names and row count, creates the table, then runs two threads.
 * The reader posts each row into dataQueue as a column-to-value dictionary, and the writer takes
 * rows off the queue and inserts them inside one database transaction. Both threads report
 * progress, error counts and failures through a private event, whose handler copies them into the
 * LongTableImporterObserver. Either loop stops once Status leaves Running, after which the job
 * sets the final status, logs a summary and posts an inbox message to the session.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Torrira.Business.Threading;
using System.Threading;
using Torrira.Resources.ResourceManager;
using Torrira.Web.Messaging;
using System.Web.SessionState;
using Torrira.Common.DataAccessLayer;
using Torrira.Service;
using DirectoryServer;

namespace Torrira.Business.LongTable
{
    [Serializable]
    public class LongTableImporterObserver : ThreadObserver
    {
        /// <summary>
        /// Running count of rows that failed to insert. The update handler replaces it with the
        /// latest total rather than adding to it.
        /// </summary>
        int nbError = 0;

        /// <summary>
        /// The getter returns the list itself rather than a copy, so the lock only guards swapping
        /// the reference.
        /// </summary>
        List<string> errorMessages = new List<string>();

        public LongTableImporterObserver()
            : base()
        {
        }

        public int NbErrors
        {
            get
            {
                lock (lockObject)
                {
                    return nbError;
                }
            }

            set
            {
                lock (lockObject)
                {
                    nbError = value;
                }
            }
        }

        public List<string> ErrorMessages
        {
            get
            {
                lock (lockObject)
                {
                    return errorMessages;
                }
            }

            set
            {
                lock (lockObject)
                {
                    errorMessages = value;
                }
            }
        }
    }

    [Serializable]
    public class LongTableImporter : VxThread
    {
        /// <summary>
        /// Event arguments are a message to translate, a status (Unknown means leave it unchanged),
        /// a progress percentage, an error count and the accumulated error messages. Progress and
        /// count values of zero or below are ignored.
        /// </summary>
        private delegate void VxThreadMsgUpdateEventHandler(string _msg, ThreadStatus _status, double _progress, int _nbError, List<string> _errorMessage);

        ILongTableReader dataReader;
        string targetDBName = string.Empty;
        ResourceManager resManager;
        string language = "en";
        string longTableName = string.Empty;
        int dataCount;
        int projectId;
        string ccUserName = string.Empty;
        int contextId = 0;

        /// <summary>
        /// Hand-off between the reader and writer threads; each item is one row keyed by column
        /// name.
        /// </summary>
        InterThreadMessageQueue<Dictionary<string, string>> dataQueue;

        private event VxThreadMsgUpdateEventHandler MsgUpdateEventHandler;

        public LongTableImporter(ThreadObserver _observer, HttpSessionState _sessionState, string _longTableName, string _targetDBName, int _projectId, ILongTableReader _dataReader, ResourceManager _resManager, string _language, string _ccUserName, int _contextId)
            : base(_observer, _sessionState)
        {
            dataReader = _dataReader;
            targetDBName = _targetDBName;
            resManager = _resManager;
            language = _language;
            longTableName = _longTableName;
            ccUserName = _ccUserName;
            projectId = _projectId;
            contextId = _contextId;

            // The job name is formatted from a resource with the table name and target database.
            // It is reused as an observer message, the log subject and the inbox subject.
            this.asyncJobName = string.Format(resManager.GetResource("LT_LongTableCreation", language), _longTableName, _targetDBName);
            this.sender = resManager.GetResource("##SampleMgt_LongTableManager##", language);

            dataQueue = new InterThreadMessageQueue<Dictionary<string, string>>();
            // Subscribed once here and never removed, so the worker threads' null checks on the
            // event pass after construction.
            MsgUpdateEventHandler += new VxThreadMsgUpdateEventHandler(LongTableImporter_MsgUpdateEventHandler);
        }

        private void ExcecuteReadAsyncJob()
        {
            try
            {
                Dictionary<string, string> cols;
                int count = 0;
                do
                {
                    // A null result marks the end of the data.
                    cols = dataReader.GetNextData();

                    if (cols != null)
                    {
                        dataQueue.PostItem(cols);
                        count++;
                    }

                    Thread.Sleep(0);
                } while (cols != null && observer.Status == ThreadStatus.Running);

                // A mismatch between rows read and the announced count is reported as errors. With
                // dataCount 100 and 98 rows read, NbErrors becomes 2; if more rows were read, the
                // difference is negative and the handler ignores it.
                if (count != dataCount)
                {
                    if (MsgUpdateEventHandler != null)
                        MsgUpdateEventHandler(null, ThreadStatus.Unknown, -1, dataCount - count, null);
                }

            }
            catch (Exception ex)
            {
                // Setting Error stops both loops, since each one checks that Status is still
                // Running.
                if (MsgUpdateEventHandler != null)
                    MsgUpdateEventHandler(ex.Message, ThreadStatus.Error, -1, -1, null);
                Common.Logging.VxLogger.Instance.LogError(ex);
            }
        }

        private void ExcecuteWriteAsyncJob()
        {
            VxDbClient client = null;
            try
            {
                Dictionary<string, string> cols;
                int count = 0;
                double progress = (double)0;
                int nbError = 0;
                List<string> errorMessages = new List<string>();

                client = GetVxDbClient();
                // All rows go into one transaction. An exception rolls back every row written so
                // far, while leaving the loop normally, even after Status has changed, reaches the
                // commit.
                client.BeginTransaction();
                do
                {
                    // A null item ends the loop and leads to the commit, so the writer treats an
                    // empty result from the queue as the end of the data.
                    cols = dataQueue.GetItem(8000);

                    if (cols != null)
                    {
                        // A row that AddTableRow rejects is counted and its messages collect in
                        // errorMessages, but the import carries on.
                        if (!LongTableManager.AddTableRow(longTableName, targetDBName, cols, client, ref errorMessages))
                        {
                            nbError++;

                        }

                        count++;
                        // The division runs on integers before conversion: with count 3 and
                        // dataCount 7, 300 / 7 gives 42, so progress is 42. dataCount is above
                        // zero here because the threads only start in that case.
                        progress = Math.Floor(Convert.ToDouble((count * 100) / dataCount));

                        if (MsgUpdateEventHandler != null)
                            MsgUpdateEventHandler(null, ThreadStatus.Unknown, progress, nbError, errorMessages);
                    }

                    Thread.Sleep(0);
                } while (cols != null && observer.Status == ThreadStatus.Running);
                client.CommitTransaction();
            }
            catch (Exception ex)
            {
                if (client != null)
                    client.RollBackTransaction();

                if (MsgUpdateEventHandler != null)
                    MsgUpdateEventHandler(ex.Message, ThreadStatus.Error, -1, -1, null);
                Common.Logging.VxLogger.Instance.LogError(ex);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                    client = null;
                }
            }
        }

        protected override void ExecuteAsyncJob()
        {
            try
            {
                observer.Message = resManager.GetStringTranslated("##Global_Starting## ...", language);
                observer.Status = ThreadStatus.Running;
                // Column names are read first because CreateNewTable needs them.
                List<string> columnNames = dataReader.GetColumnNames();
                observer.Message = resManager.GetStringTranslated("##LT_GettingDataCount## ...", language);
                dataCount = dataReader.GetDataCount();
                // A count of zero or less goes to the else branch, which reports a delimiter
                // problem. The check also keeps the writer's progress division away from zero.
                if (dataCount > 0 && observer.Status == ThreadStatus.Running)
                {
                    observer.Message = asyncJobName;
                    if (LongTableManager.CreateNewTable(longTableName, targetDBName, projectId, columnNames, ccUserName, contextId, true))
                    {
                        if (observer.Status == ThreadStatus.Running)
                        {
                            observer.Message = resManager.GetStringTranslated("##LT_InsertingData## ...", language);
                            Thread aReadJob = new Thread(ExcecuteReadAsyncJob);
                            aReadJob.Start();
                            Thread aWriteJob = new Thread(ExcecuteWriteAsyncJob);
                            aWriteJob.Start();
                            // Joining both threads makes the status checks below see the final
                            // state the workers left.
                            aReadJob.Join();
                            aWriteJob.Join();
                        }

                        // Status is still Running only if neither worker reported an error and the
                        // job was not aborted; only then does it move to Done.
                        if (observer.Status == ThreadStatus.Running)
                        {
                            if (((LongTableImporterObserver)observer).NbErrors > 0)
                            {
                                observer.Message = string.Format(resManager.GetStringTranslated("##Global_DoneWithErrors##.", language), ((LongTableImporterObserver)observer).NbErrors);
                            }
                            else
                            {
                                observer.Message = resManager.GetStringTranslated("##Global_Done##.", language);
                            }
                            observer.Status = ThreadStatus.Done;
                        }
                    }
                    else
                    {
                        observer.Message = string.Format(resManager.GetStringTranslated("##LTCannotCreateDB##", language) + ".", longTableName, targetDBName);
                        observer.Status = ThreadStatus.Error;
                    }
                }
                else
                {
                    observer.Message = resManager.GetStringTranslated("##LT_UnableToPolulateTable##. ##LT_PleaseCheckFileDelimitor##.", language);
                    observer.Status = ThreadStatus.Error;
                }
            }
            catch (Exception ex)
            {
                // The exception text goes through GetStringTranslated, like the fixed messages.
                observer.Message = resManager.GetStringTranslated(ex.Message, language);
                observer.Status = ThreadStatus.Error;
            }
            finally
            {
                // Cleanup has its own try, so a failing reader cannot stop the log row and inbox
                // message below.
                try
                {
                    this.dataReader.CleanUp();
                }
                catch (Exception ex)
                {
                    Common.Logging.VxLogger.Instance.LogError(ex);
                }
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(observer.Message);

                if (((LongTableImporterObserver)observer).ErrorMessages != null)
                {
                    // At most ten error messages are added to the summary; the eleventh breaks the
                    // loop.
                    int i = 0;
                    foreach (string s in ((LongTableImporterObserver)observer).ErrorMessages)
                    {
                        i++;
                        if (i > 10)
                            break;
                        sb.AppendLine(resManager.GetStringTranslated(s, language));
                    }
                }

                LongTableLogger.AddLogMessage(ccUserName, sender, asyncJobName, sb.ToString(), observer.Status == ThreadStatus.Done);

                // Inbox messages are posted only when a session exists. Done, Error and
                // UserAborted each get one, and any other status gets none. A Done import that had
                // errors carries the full summary.
                if (sessionState != null)
                {
                    if (observer.Status == ThreadStatus.Done)
                    {
                        if (((LongTableImporterObserver)observer).NbErrors > 0)
                        {
                            SessionInBoxServer.AddNewMessage(sessionState, new SessionInBoxMessage(sender, asyncJobName, sb.ToString()));
                        }
                        else
                        {
                            SessionInBoxServer.AddNewMessage(sessionState, new SessionInBoxMessage(sender, asyncJobName, "##Global_TaskSuccess##."));
                        }
                    }
                    else
                    {
                        if (observer.Status == ThreadStatus.Error)
                        {
                            SessionInBoxServer.AddNewMessage(sessionState, new SessionInBoxMessage(sender, asyncJobName, "##Global_TaskFailed##: " + sb.ToString()));

                        }
                        else
                        {
                            if (observer.Status == ThreadStatus.UserAborted)
                            {
                                SessionInBoxServer.AddNewMessage(sessionState, new SessionInBoxMessage(sender, asyncJobName, "##Global_TaskAborted##."));
                            }
                        }
                    }
                }
            }
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Abort()
        {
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

        void LongTableImporter_MsgUpdateEventHandler(string _msg, ThreadStatus _status, double _progress, int _nbError, List<string> _errorMessages)
        {
            // Each argument is applied only when it carries a value. The error calls pass -1 for
            // progress and count, so they change only the status and message.
            if (_status != ThreadStatus.Unknown)
            {
                observer.Status = _status;
            }

            if (_progress > 0)
            {
                ((LongTableImporterObserver)observer).Progress = _progress;
            }

            if (_nbError > 0)
            {
                ((LongTableImporterObserver)observer).NbErrors = _nbError;
            }

            if (_errorMessages != null && _errorMessages.Count > 0)
            {
                ((LongTableImporterObserver)observer).ErrorMessages = _errorMessages;
            }

            if (!string.IsNullOrEmpty(_msg))
            {
                observer.Message = resManager.GetStringTranslated(_msg, language);
            }
            else
            {
                // Without an explicit message, the progress text shows the current error count.
                // The message is left unchanged while there are no errors.
                if (((LongTableImporterObserver)observer).NbErrors > 0)
                {
                    observer.Message = resManager.GetStringTranslated(string.Format("##Global_InProgress## (##Global_NbErrors##: {0})", ((LongTableImporterObserver)observer).NbErrors), language);
                }
            }
        }

        private VxDbClient GetVxDbClient()
        {
            // Connects to the system database of the primary SQL server; the row inserts run over
            // this connection.
            VxSQLServer sqlSrv = (VxSQLServer)DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue).GetPrimarySqlServer();
            string connStr = sqlSrv.SqlServer.GetConnectionString(sqlSrv.SystemDatabase, true);
            return new VxDbClient(VxDbType.SqlServer, connStr);
        }
    }
}
