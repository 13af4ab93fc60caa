/*
 * Uploads a file included with a questionnaire, supplying the two steps that FileUpload leaves
 * open. TryInitializeUpload gets a TransferID from InitializeUploadEx. PublishInServer starts
 * PublishIncludeFileEx2Async with a token built from transferIDHashCode and LastChunkTransferID.
 * Its completion handler matches that token, detaches itself, and either marks the transfer
 * Completed or records a publishing failure.
 */
using System;
using Torrira.WebService.Tools.Common;
using Torrira.WebService.DataManager.Client.QuestionnaireManager;
using Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions;

namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    public class IncludeFileUpload : FileUpload
    {
        public IncludeFileUpload (int _questionnaireID, string _questionnaireName, string _fullFileName)
            : base(_questionnaireID, _questionnaireName, _fullFileName)
        {
        }

        /// <summary>
        /// Any exception, as well as an unsuccessful result, returns false after finalizing, unless
        /// an error was already recorded. Start then stops without reading the file.
        /// </summary>
        protected override bool TryInitializeUpload ()
        {
            try
            {
                MethodResult _methodResult;
                TransferID = QMService.Proxy.InitializeUploadEx(UseCompression, out _methodResult);

                if (!_methodResult.Success)
                {
                    LastException = new TransferInitializationFailedException(this, _methodResult.ExceptionMessage,
                                                                              _methodResult.ExceptionClass,
                                                                              _methodResult.ErrorCode);
                    FinalizeTransferOnException(true);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                if (LastException == null)
                {
                    LastException = new TransferInitializationFailedException(this, ex);
                    FinalizeTransferOnException(true);
                }
                return false;
            }
        }

        /// <summary>
        /// The handler ignores replies whose token differs, then detaches itself before it checks
        /// the result.
        /// </summary>
        private void Proxy_PublishIncludeFileEx2Completed (object sender, PublishIncludeFileEx2CompletedEventArgs _e)
        {
            try
            {
                // This must match the token built in PublishInServer. The two expressions are kept
                // identical there.
                if (!object.Equals(_e.UserState, transferIDHashCode + LastChunkTransferID + 2))
                {
                    return;
                }
                MethodResult _wsResult = AsyncErrorHandler.IsAsyncCallOk(_e) ? _e.Result : RebuildWSErrorMsg(_e);

                QMService.Proxy.PublishIncludeFileEx2Completed -= Proxy_PublishIncludeFileEx2Completed;
                ErrorHandler.HandleWebServiceResult(_wsResult);
                if (!_wsResult.Success)
                {
                    LastException = new PublishingFailedException(this, _wsResult.ExceptionMessage,
                                                                  _wsResult.ExceptionClass, _wsResult.ErrorCode,
                                                                  _e.Error);
                    FinalizeTransferOnException(true);
                }
                else
                {
                    // This is the only place in the upload path where Status becomes Completed.
                    Status = TransferState.Completed;
                }
            }
            catch (Exception)
            {
                // A publishing failure is recorded only if no earlier error exists.
                if (LastException == null)
                {
                    LastException = new PublishingFailedException(this, _e.Error);
                    FinalizeTransferOnException(true);
                }
            }
        }

        /// <summary>
        /// The handler is attached before the asynchronous call, so a fast reply is not missed. The
        /// server-side name from finalization goes along with FileName.
        /// </summary>
        protected override void PublishInServer ()
        {
            try
            {
                if (QMService.IsConnected)
                {
                    QMService.Proxy.PublishIncludeFileEx2Completed += new PublishIncludeFileEx2CompletedEventHandler(Proxy_PublishIncludeFileEx2Completed);
                    QMService.Proxy.PublishIncludeFileEx2Async(TransferID, QuestionnaireID, FileName, localFileName,
                                                               transferIDHashCode + LastChunkTransferID + 2);
                }
                else
                {
                    // Thrown only so the catch below records a lost connection as a publishing
                    // failure and finalizes.
                    throw new InvalidOperationException("Service is not connected.");
                }
            }
            catch (Exception ex)
            {
                LastException = new PublishingFailedException(this, ex);
                FinalizeTransferOnException(true);
            }
        }
    }
}
