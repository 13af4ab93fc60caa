/*
 * Starts the download of a file included with a questionnaire by asking the service for a transfer
 * ID, the file size and the server hash. On failure it returns false with the size set to 0 and
 * the hash empty, records LastException and finalizes the transfer. The rest of the download is
 * left to FileDownload.
 */
using System;
using System.Net;
using Torrira.WebService.Tools.Common;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions;

namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    public class IncludeFileDownload : FileDownload
    {
        protected string includeFileName;

        public IncludeFileDownload (int _questionnaireID, string _questionnaireName, string _fullFileName, string _includeFileName)
            : base(_questionnaireID, _questionnaireName, _fullFileName)
        {
            includeFileName = _includeFileName;
        }

        /// <summary>
        /// The out values are preset, so the early return also hands back defined values. When
        /// disconnected, finalization passes false, so no stream is closed.
        /// </summary>
        protected override bool WSInitDownload (out long _fileSize, out string _serverFileHash)
        {
            _serverFileHash = "";
            _fileSize = 0;
            if (!QMService.IsConnected)
            {
                LastException = new ConnectionFailedException(this);
                FinalizeTransferOnException(false);
                return false;
            }

            try
            {
                MethodResult _methodResult;
                long _localfilesize;

                // The service returns the transfer ID directly, and the size, hash and status
                // through the out parameters.
                TransferID = QMService.Proxy.DownloadIncludeFileEx2(QuestionnaireID, UseCompression, includeFileName, out _localfilesize, out _serverFileHash, out _methodResult);
                _fileSize = _localfilesize;

                // On success the service's size and hash are returned unchanged.
                if (_methodResult.Success) return true;

                LastException = new TransferInitializationFailedException(this, _methodResult.ExceptionMessage,
                                                                          _methodResult.ExceptionClass,
                                                                          _methodResult.ErrorCode);
                _serverFileHash = "";
                _fileSize = 0;
                FinalizeTransferOnException(true);
                return false;
            }
            catch (WebException exWeb)
            {
                // Only the first recorded error is kept. A later failure does not replace it.
                if (LastException == null)
                {
                    LastException = new ConnectionFailedException(this, exWeb);
                    FinalizeTransferOnException(true);
                }
                _serverFileHash = "";
                _fileSize = 0;
                return false;
            }
            catch (Exception ex)
            {
                if (LastException == null)
                {
                    LastException = new TransferInitializationFailedException(this, ex);
                    FinalizeTransferOnException(true);
                }
                _serverFileHash = "";
                _fileSize = 0;
                return false;
            }
        }
    }
}
