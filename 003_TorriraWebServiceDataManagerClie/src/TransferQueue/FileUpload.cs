/*
 * Sends a local file to the service in chunks and then asks the service to check its hash and
 * publish it. Subclasses supply the server initialization and the publish call. Start checks the
 * file and the connection, attaches OnChunkUploaded, has TryInitializeUpload set TransferID, loads
 * the stream and hashes it, then sends the first chunk. Each chunk goes BeginRead,
 * ReadAsyncCallback, UploadFileContentAsync and then OnChunkUploaded, which either sends the next
 * chunk or calls FinalizeTransferWhenCompleted. That hash-finalization reply leads to
 * PublishInServer. The position of uploadStream is the progress counter shared by these steps.
 * Errors set LastException and go through FinalizeTransferOnException.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using Torrira.WebService.Tools.Common;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions;

namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    public abstract class FileUpload : FileTransfer
    {
        /// <summary>
        /// Carries the buffer and its stream through BeginRead's state object, so the callback can
        /// call EndRead on that same stream and send that same buffer.
        /// </summary>
        public class MyAsyncInfo
        {
            private Stream myStream;
            private byte[] byteArray;

            public MyAsyncInfo (byte[] _array, Stream _stream)
            {
                byteArray = _array;
                myStream = _stream;
            }

            public byte[] ByteArray
            {
                get { return byteArray; }
                set { byteArray = value; }
            }
            public Stream MyStream
            {
                get { return myStream; }
                set { myStream = value; }
            }
        }

        /// <summary>
        /// The hash of the bytes actually sent, which are the compressed bytes when compression is
        /// on. It is passed to the service at finalization for comparison.
        /// </summary>
        protected string localFileHash;
        /// <summary>
        /// Filled from the hash-finalization result and passed on to the subclass's publish call.
        /// </summary>
        protected string localFileName;
        /// <summary>
        /// Its Position counts the bytes read so far. It is null before loading and after
        /// CloseAndDisposeDownloadStream, and OnChunkUploaded treats null as an I/O failure.
        /// </summary>
        private Stream uploadStream;
        private readonly object _lockedContent = new object();

        /// <summary>
        /// The size is taken only if the file exists now. LoadFileContent measures it again from
        /// the stream it will send.
        /// </summary>
        public FileUpload (int _questionnaireID, string _questionnaireName, string _fullFileName)
            : base(_questionnaireID, _questionnaireName, _fullFileName)
        {
            if (File.Exists(_fullFileName))
            {
                fileSize = GetFileSize(_fullFileName);
            }
            Status = TransferState.Pending;
        }

        public override Bitmap TransfertTypeIcon
        {
            get { return Properties.Resources.data_out; }
        }

        /// <summary>
        /// A missing file gives 0 rather than an exception.
        /// </summary>
        protected static long GetFileSize (string _fullFileName)
        {
            if (File.Exists(_fullFileName))
            {
                var _fileInfo = new FileInfo(_fullFileName);
                return _fileInfo.Length;
            }
            return 0;
        }

        /// <summary>
        /// Each early return leaves LastException set for the caller to inspect. The one exception
        /// is when the service is not connected: then Start does nothing and Status stays as it
        /// was.
        /// </summary>
        public override void Start ()
        {
            LastException = null;
            if (!File.Exists(localFullFileName))
            {
                LastException = new NotFoundException(this, ExceptionLocation.Client);
                return;
            }

            // Only the QueFileUpload subclass checks for a server-side lock before sending.
            if (this is QueFileUpload)
            {
                if (QMService.QuestionnaireIsLocked(QuestionnaireID))
                {
                    LastException = new QueFileLockedOnServerException(this);
                    return;
                }
            }

            if (QMService.IsConnected)
            {
                Status = TransferState.Transferring;
                TransferredSize = 0;
                // The handler is attached before initialization. It is detached first, since an
                // exit through FinalizeTransferOnException leaves it attached.
                QMService.Proxy.UploadFileContentCompleted -= OnChunkUploaded;
                QMService.Proxy.UploadFileContentCompleted += (OnChunkUploaded);
                // On failure, TryInitializeUpload has already recorded the exception and
                // finalized, so Start only returns here.
                if (!TryInitializeUpload()) return;
                // A cancel that arrives during initialization ends the transfer as Cancelled
                // before the file is read.
                if (cancelPending)
                {
                    FinalizeTransfer(TransferState.Cancelled);
                    return;
                }

                lock (_lockedContent)
                {
                    try
                    {
                        LoadFileContent();
                        // The size is reset on every start, because SendNextChunkAsync shrinks it
                        // for the last chunk of a previous run.
                        bufferSize = DEFAUT_BUFFER_SIZE;
                        SendNextChunkAsync(true);
                    }
                    catch (IOException _ex)
                    {
                        LastException = new FileIOException(this, ExceptionLocation.Client, _ex);
                        FinalizeTransferOnException(true);
                    }
                }
            }
        }

        /// <summary>
        /// FileSize becomes the length of the stream that will be sent, which is the compressed
        /// size when compression is on. The stream is rewound before hashing, and again after it,
        /// so the first chunk starts at byte 0 wherever hashing left the position.
        /// </summary>
        private void LoadFileContent ()
        {
            NLog.LogManager.GetLogger("DataManagetClient").Debug( "Start FileUpload.LoadFileContent UseCompression=" + UseCompression);

            if (UseCompression)
            {
                loadCompressedMemoryStream();
            }
            else
            {
                loadUncompressedFileStream();
            }

            FileSize = uploadStream.Length;

            NLog.LogManager.GetLogger("DataManagetClient").Debug( "Trace FileUpload.LoadFileContent FileSize=" + FileSize);

            uploadStream.Seek(0, SeekOrigin.Begin);
            localFileHash = CalcFileHash(uploadStream);

            NLog.LogManager.GetLogger("DataManagetClient").Debug( "Trace FileUpload.LoadFileContent localFileHash=" + localFileHash);

            uploadStream.Seek(0, SeekOrigin.Begin);

            NLog.LogManager.GetLogger("DataManagetClient").Debug( "End FileUpload.LoadFileContent");
        }

        private void loadCompressedMemoryStream ()
        {
            MemoryStream compressedMemoryStream;
            // The whole file is compressed into memory first. FileShare.ReadWrite lets the file
            // stay open for writing elsewhere while it is read.
            StreamTools.UnCompressedFileToCompressedMemoryStream(LocalFullFileName, out compressedMemoryStream, FileShare.ReadWrite);
            uploadStream = compressedMemoryStream;
        }
        private void loadUncompressedFileStream ()
        {
            uploadStream = new FileStream(LocalFullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// For example, a 10,000-byte stream with a 4,096-byte buffer reads 4,096, then 4,096, then
        /// 1,808 bytes, because at position 8,192 the buffer is cut to Length minus Position.
        /// Nothing is read once a cancel is pending or the status has left Transferring.
        /// </summary>
        private void SendNextChunkAsync (bool firstSend)
        {
            if (!cancelPending && Status == TransferState.Transferring)
            {
                if (uploadStream.Position + bufferSize > uploadStream.Length)
                {
                    bufferSize = Convert.ToInt32(uploadStream.Length - uploadStream.Position);
                }
                // Reached only for an empty stream: the cut above already gave 0, so a zero-length
                // buffer is read and sent once. That lets OnChunkUploaded see Position equal to
                // Length and complete the transfer.
                if (firstSend && bufferSize == 0)
                {
                    bufferSize = Convert.ToInt32(uploadStream.Length);
                }
                var buffer = new byte[bufferSize];
                try
                {
                    uploadStream.BeginRead(buffer, 0, buffer.Length, ReadAsyncCallback, new MyAsyncInfo(buffer, uploadStream));
                }
                catch (IOException _ex)
                {
                    LastException = new FileIOException(this, ExceptionLocation.Client, _ex);
                    FinalizeTransferOnException(true);
                }
            }
        }

        /// <summary>
        /// Runs when the asynchronous read completes. LastChunkTransferID goes with each chunk call
        /// as its token, and RemoveLastChunkTransferIDFromWebServiceStack later cancels calls by
        /// that same token.
        /// </summary>
        private void ReadAsyncCallback (IAsyncResult _ar)
        {
            var _myasyncInfo = _ar.AsyncState as MyAsyncInfo;
            try
            {
                if (!cancelPending && _myasyncInfo != null)
                {
                    int bytesRead = _myasyncInfo.MyStream.EndRead(_ar);
                    // A short read is trimmed, so only the bytes actually read are sent.
                    if (_myasyncInfo.ByteArray.Length > bytesRead)
                    {
                        var newArray = _myasyncInfo.ByteArray;
                        Array.Resize(ref newArray, bytesRead);
                        QMService.Proxy.UploadFileContentAsync(TransferID, newArray, LastChunkTransferID);
                    }
                    else
                    {
                        QMService.Proxy.UploadFileContentAsync(TransferID, _myasyncInfo.ByteArray, LastChunkTransferID);
                    }
                }
            }
            catch (IOException _ex)
            {
                LastException = new FileIOException(this, ExceptionLocation.Client, _ex);
                FinalizeTransferOnException(true);
            }
            catch (WebException _exWeb)
            {
                LastException = new ConnectionFailedException(this, _exWeb);
                FinalizeTransferOnException(true);
            }
        }


        /// <summary>
        /// Runs after each chunk call completes. The checks go in this order: an earlier error, a
        /// missing stream, a cancelled call, a pending cancel, then the connection, then the
        /// service result. Only after all of them does it either finish or send the next chunk.
        /// </summary>
        private void OnChunkUploaded (object _sender, UploadFileContentCompletedEventArgs _e)
        {
            try
            {
                if (LastException != null) return;

                if (uploadStream == null)
                {
                    LastException = new FileIOException(this);
                    FinalizeTransferOnException(true);
                    return;
                }

                // A call cancelled through CancelAsync is ignored, without finishing the transfer.
                if (_e.Cancelled) return;

                if (cancelPending)
                {
                    FinalizeTransfer(TransferState.Cancelled);
                    return;
                }

                // A failed asynchronous call is rebuilt into a MethodResult, so both paths are
                // judged by Success below.
                MethodResult _wsResult = AsyncErrorHandler.IsAsyncCallOk(_e) ? _e.Result : RebuildWSErrorMsg(_e);

                // Stopping partway while disconnected, or a position past the end, counts as a
                // lost connection.
                if (uploadStream.Position != uploadStream.Length && !QMService.IsConnected
                    || uploadStream.Position > uploadStream.Length)
                {
                    LastException = new ConnectionFailedException(this);
                    FinalizeTransferOnException(true);
                    return;
                }

                if (!_wsResult.Success)
                {
                    if (_e.Error != null)
                    {
                        LastException = new ConnectionFailedException(this, _wsResult.ExceptionMessage,
                                                                      _wsResult.ExceptionClass, _wsResult.ErrorCode, _e.Error);
                    }
                    else
                    {
                        LastException = new ConnectionFailedException(this, _wsResult.ExceptionMessage,
                                                                      _wsResult.ExceptionClass, _wsResult.ErrorCode);
                    }
                    FinalizeTransferOnException(true);
                    return;
                }

                // Progress is reported in bytes of the sent stream, so with compression on it
                // follows the compressed size.
                if (uploadStream.Position == uploadStream.Length)
                {
                    TransferredSize = uploadStream.Length;
                    FinalizeTransferWhenCompleted();
                }
                else if (uploadStream.Position < uploadStream.Length)
                {
                    // Any call still registered under the chunk token is cancelled before the next
                    // chunk reuses it.
                    RemoveLastChunkTransferIDFromWebServiceStack();
                    TransferredSize = uploadStream.Position;
                    SendNextChunkAsync(false);
                }
            }
            catch (IOException _ex)
            {
                LastException = new FileIOException(this, ExceptionLocation.Client, _ex);
                FinalizeTransferOnException(true);
            }
            catch (WebException _exWeb)
            {
                LastException = new ConnectionFailedException(this, _exWeb);
                FinalizeTransferOnException(true);
            }
        }

        /// <summary>
        /// Tells the server to end the transfer and can close the stream. It leaves Status,
        /// cancelPending and the chunk handler as they are.
        /// </summary>
        protected void FinalizeTransferOnException (bool _closeAndDisposeStream)
        {
            FinalizeTransferOnServer();
            if (_closeAndDisposeStream)
            {
                CloseAndDisposeDownloadStream();
            }
        }

        /// <summary>
        /// The handler is detached and the server told only while connected. ResetState runs in
        /// either case.
        /// </summary>
        protected virtual void FinalizeTransfer (TransferState _transferState)
        {
            if (Status != _transferState)
            {
                Status = _transferState;
            }

            if (QMService.IsConnected)
            {
                QMService.Proxy.UploadFileContentCompleted -= OnChunkUploaded;
                FinalizeTransferOnServer();
            }

            ResetState();
        }

        /// <summary>
        /// Exceptions from the server call are dropped, so every cleanup path keeps going.
        /// </summary>
        protected void FinalizeTransferOnServer ()
        {
            RemoveLastChunkTransferIDFromWebServiceStack();

            try
            {
                if (QMService.IsConnected)
                {
                    MethodResult _result;
                    QMService.Proxy.FinalizeUpload(TransferID, true, out _result);
                }
            }
            catch (Exception)
            {
                //nothing to do
            }
        }

        /// <summary>
        /// Swaps the chunk handler for the finalization handler before the call, so its reply
        /// cannot arrive unhandled. The token LastChunkTransferID + 10 must still equal the
        /// expression the handler compares against when the reply comes.
        /// </summary>
        protected virtual void FinalizeTransferWhenCompleted ()
        {
            try
            {
                NLog.LogManager.GetLogger("DataManagetClient").Trace("Start FileUpload.FinalizeTransferWhenCompleted TransferID=" + TransferID + " localFileHash=" + localFileHash);
                if (QMService.IsConnected)
                {
                    Status = TransferState.Publishing;

                    QMService.Proxy.UploadFileContentCompleted -= OnChunkUploaded;

                    QMService.Proxy.FinalizeUploadWithHashCompleted += OnUploadFinalizedWithHashCheck;

                    RemoveLastChunkTransferIDFromWebServiceStack();

                    QMService.Proxy.FinalizeUploadWithHashAsync(TransferID, cancelPending, localFileHash,
                                                                LastChunkTransferID + 10);
                }
                else if (LastException == null)
                {
                    LastException = new ConnectionFailedException(this);
                    FinalizeTransferOnException(true);
                }
                NLog.LogManager.GetLogger("DataManagetClient").Trace("End FileUpload.FinalizeTransferWhenCompleted");
            }
            catch (WebException _exWeb)
            {
                // Only the first error is kept, so an earlier cause is not overwritten.
                if (LastException == null)
                {
                    NLog.LogManager.GetLogger("DataManagetClient").Error(_exWeb);
                    LastException = new ConnectionFailedException(this, _exWeb);
                    FinalizeTransferOnException(true);
                }
            }
        }

        /// <summary>
        /// Replies with any other token are ignored. The handler detaches itself before acting, and
        /// the finally block closes the stream and clears cancelPending on every path that passes
        /// the token check.
        /// </summary>
        protected virtual void OnUploadFinalizedWithHashCheck (object _sender, FinalizeUploadWithHashCompletedEventArgs _e)
        {
            if (!object.Equals(_e.UserState, LastChunkTransferID + 10))
            {
                return;
            }
            try
            {
                NLog.LogManager.GetLogger("DataManagetClient").Trace("        Start Event FileUpload.OnUploadFinalizedWithHashCheck  localFileHash="+ localFileHash);

                MethodResult _wsAsyncResult = AsyncErrorHandler.IsAsyncCallOk(_e) ? _e._result : RebuildWSErrorMsg(_e);

                QMService.Proxy.FinalizeUploadWithHashCompleted -= OnUploadFinalizedWithHashCheck;

                if (!_wsAsyncResult.Success)
                {

                      NLog.LogManager.GetLogger("DataManagetClient").Trace("        Trace Event FileUpload.OnUploadFinalizedWithHashCheck  _wsAsyncResult.Success==false  so raise an exception then call FinalizeTransferOnException(true)");

                    // _e.Error can be null here when the service answered normally but reported no
                    // success.
                    LastException = new TransferFinalizationFailedException(this, _e.Error); FinalizeTransferOnException(true);
                }
                else
                {
                    NLog.LogManager.GetLogger("DataManagetClient").Trace("        Trace Event FileUpload.OnUploadFinalizedWithHashCheck  _wsAsyncResult.Success==true  so ready to call PublishInServer();");
                    // The name returned by the service is stored for PublishInServer to use.
                    localFileName = _e.Result;
                    PublishInServer();
                }

                NLog.LogManager.GetLogger("DataManagetClient").Trace("        End Event FileUpload.OnUploadFinalizedWithHashCheck ");
            }
            catch (WebException _exWeb)
            {
                NLog.LogManager.GetLogger("DataManagetClient").Error(_exWeb);

                if (LastException == null)
                {
                    LastException = new TransferFinalizationFailedException(this, _exWeb);
                    FinalizeTransferOnException(true);
                }
            }
            finally
            {
                ResetState();
            }
        }

        /// <summary>
        /// Cancels any pending call made with the current chunk token. A NullReferenceException
        /// from CancelAsync is swallowed so the callers' cleanup continues.
        /// </summary>
        protected void RemoveLastChunkTransferIDFromWebServiceStack ()
        {
            if (QMService.IsConnected)
            {
                try
                {
                    QMService.Proxy.CancelAsync(LastChunkTransferID);
                }
                catch (NullReferenceException)
                {
                }
            }
        }

        private void ResetState ()
        {
            cancelPending = false;
            CloseAndDisposeDownloadStream();
        }

        /// <summary>
        /// The field is set to null after disposal, so repeated calls do nothing and
        /// OnChunkUploaded can detect a closed stream.
        /// </summary>
        protected void CloseAndDisposeDownloadStream ()
        {
            if (uploadStream != null)
            {
                uploadStream.Close();
                uploadStream.Dispose();
                uploadStream = null;
            }
        }

        /// <summary>
        /// Must set TransferID. On failure it must record LastException and finalize before
        /// returning false, because Start only returns.
        /// </summary>
        protected abstract bool TryInitializeUpload ();

        /// <summary>
        /// Called once the service has accepted the hash. It is responsible for the final Status or
        /// error.
        /// </summary>
        protected abstract void PublishInServer ();

        public override void Dispose ()
        {
            base.Dispose();
            CloseAndDisposeDownloadStream();
        }
    }
}
