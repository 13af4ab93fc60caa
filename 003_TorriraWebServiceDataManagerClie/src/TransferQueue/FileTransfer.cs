/*
 * Base class for queued transfer of a single local file that belongs to a questionnaire. It holds
 * the file's names, size, progress, status and last error, and raises property-changed
 * notifications so a bound view can follow the transfer. Status and LastException keep each other
 * in step: recording an exception forces Error, and moving to any other state clears the
 * exception. Start, CancelTransfer, Dispose and the icon are virtual. The compression decision is
 * made once, from the file extension, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime;
using System.Security.Cryptography;
using System.Web.Services;
using System.ComponentModel;
using System.IO;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Torrira.WebService.DataManager.Client.QuestionnaireManager.Model;
using Torrira.WebService.DataManager.Client.TransferQueue.Model;
using Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions;
using Torrira.WebService.Tools.Bindings;
using Torrira.WebService.Tools.Common;
using NLog;

namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    public class FileTransfer : NotifyPropertyChanged, IDisposable, IDataErrorInfo
    {
        #region attributes

        /// <summary>
        /// bufferSize starts at this value; nothing in this class changes or reads it afterwards.
        /// </summary>
        protected const int DEFAUT_BUFFER_SIZE = 2048000;
        protected int bufferSize = DEFAUT_BUFFER_SIZE;
        /// <summary>
        /// Set by CancelTransfer while Transferring and cleared by RestartCancelled; Status stays
        /// Transferring while it is set.
        /// </summary>
        protected bool cancelPending;
        protected string fileName;
        protected long fileSize;
        private FileTransferException lastException;
        protected string localFullFileName;
        private string localPath;
        /// <summary>
        /// Added into LastChunkTransferID; this class never changes it.
        /// </summary>
        protected int nbsOfTriedtransfer;
        private int questionnaireID;
        private string questionnaireName;
        protected TransferState status;
        protected Guid transferID;
        /// <summary>
        /// Cached hash of transferID that LastChunkTransferID uses; the TransferID setter keeps it
        /// in step.
        /// </summary>
        protected int transferIDHashCode;
        protected long transferredSize;
        private bool useCompression;

        /// <summary>
        /// Matched by exact string comparison against the file's extension, so ".ZIP" does not
        /// match ".zip" and such a file would be compressed. The list is exposed publicly, but
        /// changes only affect instances constructed afterwards.
        /// </summary>
        protected static readonly List<string> fileTypesNotToBeCompressed = new List<string>(new[]
                                                                                                 {
                                                                                                 ".zip",
                                                                                                 ".gz",
                                                                                                 ".rar",
                                                                                                 ".7z",
                                                                                                 ".arc",
                                                                                                 ".ace",
                                                                                                 ".tar",
                                                                                                 ".htm",
                                                                                                 ".html",
                                                                                                 ".txt"
                                                                                                 });
        #endregion

        #region constructor/destructor/dispose
        //Useful for serialization
        protected FileTransfer()
        {
        }

        /// <summary>
        /// Splits the path without raising notifications, e.g. "C:\data\a.zip" gives localPath
        /// "C:\data", fileName "a.zip" and useCompression false.
        /// </summary>
        public FileTransfer(int _questionnaireID, string _questionnaireName, string _fullFileName)
        {
            questionnaireID = _questionnaireID;
            questionnaireName = _questionnaireName;
            localFullFileName = _fullFileName;
            localPath = Path.GetDirectoryName(_fullFileName);
            fileName = Path.GetFileName(_fullFileName); //just the file name..
            useCompression = CheckIfCompressionEnableOnCurrentFileType();
        }

        public FileTransferException LastException
        {
            get { return lastException; }
            // Order matters: the value is stored first, so the Status change at the end sees it.
            // Setting Error does not recurse, because the Status setter only clears the exception
            // for non-Error states. Assigning null just stores it, with no logging and no status
            // change.
            set
            {
                lastException = value;
                // Only disconnects when the service still reports a connection, so repeated
                // failures do not disconnect twice.
                if (value is ConnectionFailedException && QMService.IsConnected)
                {
                    //when we receive connection failed exception we assume that the connection was lost
                    QMService.Disconnect(true);
                }

                if (lastException != null)
                {
                    LogManager.GetLogger("DataManagetClient").Error(value);
                    if (Status != TransferState.Error)
                    {
                        Status = TransferState.Error;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when there is no error, which IDataErrorInfo treats as valid.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                if (lastException != null)
                {
                    return lastException.ErrorMessage();
                }
                return "";
            }
        }


        /// <summary>
        /// columnName is ignored, so every bound property shows the same transfer-level error.
        /// </summary>
        public string this[string columnName]
        {
            get { return ErrorMessage; }
        }

        public string Error
        {
            get { return ErrorMessage; }
        }

        #endregion
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// A file with no extension yields "", which matches nothing, so compression is enabled.
        /// </summary>
        private bool CheckIfCompressionEnableOnCurrentFileType()
        {
            foreach (string extension in fileTypesNotToBeCompressed)
            {
                if (extension == Path.GetExtension(localFullFileName))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Hashes from the stream's current position to its end, leaving the stream positioned at
        /// the end. The result is uppercase hex pairs joined by hyphens, e.g. "2F-D4-...".
        /// </summary>
        protected static string CalcFileHash(Stream _stream)
        {
            var sh1 = new SHA1CryptoServiceProvider();
            byte[] hashValue = sh1.ComputeHash(_stream);
            return BitConverter.ToString(hashValue);
        }

        /// <summary>
        /// Only acts from Error or Cancelled. Entering Pending also clears LastException through
        /// the Status setter, and progress restarts at zero.
        /// </summary>
        public void RestartCancelled()
        {
            if (Status == TransferState.Error || Status == TransferState.Cancelled)
            {
                cancelPending = false;
                Status = TransferState.Pending;
                TransferredSize = 0;
            }
        }

        /// <summary>
        /// Outside Transferring the state changes immediately. During a transfer only the flag is
        /// set, so Status stays Transferring until other code acts on cancelPending.
        /// </summary>
        public virtual void CancelTransfer()
        {
            if (Status != TransferState.Transferring)
            {
                Status = TransferState.Cancelled;
            }
            else
            {
                cancelPending = true;
            }
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Turns a failed asynchronous web-service completion into a MethodResult with Success
        /// false and ErrorCode -1.
        /// </summary>
        protected MethodResult RebuildWSErrorMsg(AsyncCompletedEventArgs _e)
        {
            return new MethodResult
            {
                ErrorCode = -1,
                ExceptionMessage = AsyncErrorHandler.GetInnerExceptionMsg(_e),
                Success = false
            };
        }

        protected long LastChunkTransferID
        {
            // Example: TransferredSize 4096000, hash 17 and 1 try give 4096018. The hash can be
            // negative, which lowers the sum.
            get { return TransferredSize + transferIDHashCode + nbsOfTriedtransfer; }
        }

        public Guid TransferID
        {
            get { return transferID; }
            // The hash is recomputed here so that LastChunkTransferID follows the new id.
            set
            {
                transferID = value;
                transferIDHashCode = transferID.GetHashCode();
                RaisePropertyChanged("TransferID");
            }
        }

        public int QuestionnaireID
        {
            get { return questionnaireID; }
            set
            {
                questionnaireID = value;
                RaisePropertyChanged("QuestionnaireID");
            }
        }

        public virtual Bitmap TransfertTypeIcon
        {
            get { return null; }
        }

        public string QuestionnaireName
        {
            get { return questionnaireName; }
            set
            {
                questionnaireName = value;
                RaisePropertyChanged("QuestionnaireName");
            }
        }

        public bool IsTransferring
        {
            get { return Status == TransferState.Transferring; }
            // The assigned value is ignored; any assignment sets Status to Transferring.
            set
            {
                Status = TransferState.Transferring;
            }
        }

        public TransferState Status
        {
            get { return status; }
            // Assigning the current value returns early and raises no notification.
            set
            {
                if (status == value)
                {
                    return;
                }

                // A finished transfer resets progress before the state change. For example, 5000
                // of 5000 bytes sets TransferredSize to 0, so ProgressInPourcentage reads 0 in
                // Publishing or Completed.
                if (value == TransferState.Publishing || value == TransferState.Completed)
                {
                    if (transferredSize == FileSize)
                    {
                        TransferredSize = 0;
                    }
                }

                status = value;
                RaisePropertyChanged("Status");

                // IsTransferring is only re-announced on entering Transferring, not on leaving it.
                if (value == TransferState.Transferring)
                {
                    RaisePropertyChanged("IsTransferring");
                }

                if (status != TransferState.Error && LastException != null)
                {
                    LastException = null;
                }
            }
        }

        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                RaisePropertyChanged("FileName");
            }
        }

        public string LocalFullFileName
        {
            get { return localFullFileName; }
            set
            {
                // Only the full name changes; fileName, localPath and useCompression keep their
                // constructor values.
                localFullFileName = value;
                RaisePropertyChanged("LocalFullFileName");
                RaisePropertyChanged("RelativeFolder");
            }
        }

        /// <summary>
        /// Examples: "C:\a.txt" gives "C:\". "C:\docs\a.txt" has parent "C:\", so it gives
        /// "C:\docs\". "C:\x\y\z\a.txt" has folder "C:\x\y\z" and grandparent "C:\x", so the prefix
        /// "C:\x\" becomes "..\" and the result is "..\y\z".
        /// </summary>
        public string RelativeFolder
        {
            get
            {
                var fullFileName = LocalFullFileName;
                string root = Path.GetPathRoot(fullFileName);
                string folder = Path.GetDirectoryName(fullFileName);
                string parent = Path.GetDirectoryName(folder);

                if (root.Equals(folder))
                {
                    return root;
                }
                else if (root.Equals(parent))
                {
                    return folder + Path.DirectorySeparatorChar;
                }

                return folder.Replace(Path.GetDirectoryName(parent) + Path.DirectorySeparatorChar,
                                             ".." + Path.DirectorySeparatorChar);
            }
        }

        public long TransferredSize
        {
            get { return transferredSize; }
            set
            {
                transferredSize = value;
                // ProgressInPourcentage is derived from this value, so its notification is raised
                // here too. TransferredSizeAsString gets no notification.
                RaisePropertyChanged("ProgressInPourcentage");
                RaisePropertyChanged("TransferredSize");
            }
        }

        public long FileSize
        {
            get { return fileSize; }
            set
            {
                fileSize = value;
                RaisePropertyChanged("FileSize");
            }
        }

        public string TransferredSizeAsString
        {
            get { return FileTools.ReturnSizeString(transferredSize); }
        }

        public string FileSizeAsString
        {
            get
            {
                // A size of zero shows as two spaces instead of "0".
                if (fileSize == 0)
                {
                    return "  ";
                }
                return FileTools.ReturnSizeString(fileSize);
            }
        }

        public virtual int ProgressInPourcentage
        {
            get
            {
                // The early return covers the case where nothing has moved, including FileSize 0
                // with nothing transferred. Example: 1024000 of 2048000 gives 50. Convert.ToInt32
                // rounds the percentage to the nearest integer.
                if (transferredSize <= 0) return 0;
                return Convert.ToInt32(((double)TransferredSize / FileSize) * 100);
            }
        }

        public string LocalPath
        {
            get { return localPath; }
            // Raises no notification and does not touch localFullFileName.
            set { localPath = value; }
        }

        public static List<string> FileTypesNotToBeCompressed
        {
            get
            {
                return fileTypesNotToBeCompressed;
            }
        }

        /// <summary>
        /// Read-only and fixed when the instance is constructed.
        /// </summary>
        public bool UseCompression
        {
            get
            {
                return useCompression;
            }
        }
    }
}
