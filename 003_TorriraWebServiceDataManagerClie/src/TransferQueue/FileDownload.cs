using System;
using System.IO;
using System.Net;
using Torrira.WebService.Tools.Common;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions;

namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    /// <summary>
    /// Chunked download driven by callbacks, the counterpart of FileUpload: Start asks the server
    /// for the file (WSInitDownload in the subclass), each received chunk asks for the next one,
    /// and the last one leads to the hash check against the server's hash, then to the local file
    /// (decompressed when the transfer is compressed).
    /// </summary>
    public abstract class FileDownload : FileTransfer
    {
        private MemoryStream downloadStream;
        private string serverFileHash;

        protected FileDownload (int _questionnaireID, string _questionnaireName, string _fullFileName)
            : base(_questionnaireID, _questionnaireName, _fullFileName)
        {
            Status = TransferState.Pending;
        }

        public override void Start ()
        {
            LastException = null;
            if (QMService.IsConnected)
            {
                Status = TransferState.Transferring;
                TransferredSize = 0;
                long serverFileSize;
                // WSInitDownload records its own LastException and finalizes on failure.
                if (!WSInitDownload(out serverFileSize, out serverFileHash)) return;
                FileSize = serverFileSize;
                if (cancelPending)
                {
                    FinalizeTransfer(TransferState.Cancelled);
                    return;
                }
                downloadStream = new MemoryStream();
                bufferSize = DEFAUT_BUFFER_SIZE;
                QMService.Proxy.DownloadFileContentCompleted += OnChunkDownloaded;
                RequestNextChunk();
            }
        }

        private void RequestNextChunk ()
        {
            try
            {
                QMService.Proxy.DownloadFileContentAsync(TransferID, TransferredSize, bufferSize, LastChunkTransferID);
            }
            catch (WebException _exWeb)
            {
                LastException = new ConnectionFailedException(this, _exWeb);
                FinalizeTransferOnException(true);
            }
        }

        private void OnChunkDownloaded (object _sender, DownloadFileContentCompletedEventArgs _e)
        {
            try
            {
                // A failure already recorded means the transfer was finalized.
                if (LastException != null || _e.Cancelled) return;

                if (cancelPending)
                {
                    FinalizeTransfer(TransferState.Cancelled);
                    return;
                }

                MethodResult _wsResult = AsyncErrorHandler.IsAsyncCallOk(_e) ? _e._result : RebuildWSErrorMsg(_e);
                if (!_wsResult.Success)
                {
                    LastException = new ConnectionFailedException(this, _wsResult.ExceptionMessage, _wsResult.ExceptionClass, _wsResult.ErrorCode);
                    FinalizeTransferOnException(true);
                    return;
                }

                byte[] chunk = _e.Result;
                downloadStream.Write(chunk, 0, chunk.Length);
                TransferredSize = downloadStream.Length;
                // An empty chunk before the announced size means the server has no more to give.
                if (downloadStream.Length < FileSize && chunk.Length > 0)
                {
                    RequestNextChunk();
                }
                else
                {
                    FinalizeTransferWhenCompleted();
                }
            }
            catch (IOException _ex)
            {
                LastException = new FileIOException(this, ExceptionLocation.Client, _ex);
                FinalizeTransferOnException(true);
            }
        }

        private void FinalizeTransferWhenCompleted ()
        {
            // The hash covers the bytes received, compressed when the transfer is compressed, as
            // the server computed it.
            downloadStream.Seek(0, SeekOrigin.Begin);
            if (CalcFileHash(downloadStream) != serverFileHash)
            {
                LastException = new HashCheckFailedException(this);
                FinalizeTransferOnException(true);
                return;
            }

            downloadStream.Seek(0, SeekOrigin.Begin);
            if (UseCompression)
            {
                StreamTools.CompressedStreamToUnCompressedFile(downloadStream, LocalFullFileName);
            }
            else
            {
                File.WriteAllBytes(LocalFullFileName, downloadStream.ToArray());
            }
            FinalizeTransfer(TransferState.Completed);
        }

        protected void FinalizeTransferOnException (bool _closeAndDisposeStream)
        {
            FinalizeTransferOnServer();
            if (_closeAndDisposeStream)
            {
                CloseAndDisposeDownloadStream();
            }
        }

        protected virtual void FinalizeTransfer (TransferState _transferState)
        {
            FinalizeTransferOnServer();
            cancelPending = false;
            CloseAndDisposeDownloadStream();
            // Set last: a final state lets the manager start the next transfer.
            Status = _transferState;
        }

        /// <summary>
        /// Detaches the chunk handler and lets the server drop the transfer; errors of that call
        /// are ignored.
        /// </summary>
        private void FinalizeTransferOnServer ()
        {
            if (!QMService.IsConnected) return;
            QMService.Proxy.DownloadFileContentCompleted -= OnChunkDownloaded;
            try
            {
                QMService.Proxy.CancelAsync(LastChunkTransferID);
                QMService.Proxy.FinalizeDownload(TransferID);
            }
            catch (Exception)
            {
                //nothing to do
            }
        }

        private void CloseAndDisposeDownloadStream ()
        {
            if (downloadStream != null)
            {
                downloadStream.Dispose();
                downloadStream = null;
            }
        }

        protected abstract bool WSInitDownload (out long _fileSize, out string _serverFileHash);

        public override void Dispose ()
        {
            base.Dispose();
            CloseAndDisposeDownloadStream();
        }
    }
}
