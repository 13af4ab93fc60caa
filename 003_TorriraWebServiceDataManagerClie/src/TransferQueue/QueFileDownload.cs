/*
 * Downloads a questionnaire file as a queued transfer by overriding FileDownload's initialization
 * step. It asks the service to open a download through DownloadQUEFileEx2, which returns the
 * transfer ID, the file size and the server's file hash. Any failure is recorded in LastException
 * and reported to the caller as false.
 */
using Torrira.WebService.Tools.Common;
namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    public class QueFileDownload :
        FileDownload
    {

        #region Constructors
        public QueFileDownload(int _questionnaireID, string _questionnaireName, string _fullFileName)
            : base(_questionnaireID, _questionnaireName, _fullFileName)
        {
            
        }
        #endregion
        #region Protected Methods
        protected override bool WSInitDownload(out long _fileSize, out string _serverFileHash)
        {
            // With no connection, the out values get zero and an empty hash and
            // ConnectionFailedException is recorded; unlike the other failure paths,
            // FinalizeTransferOnException is not called here.
            if (!QMService.IsConnected)
            {
                _fileSize = 0;
                _serverFileHash = "";
                LastException = new Model.Exceptions.ConnectionFailedException(this);
                return false;
            }
            try
            {
                QuestionnaireManager.MethodResult methodResult;
                // TransferID is assigned from the call even when methodResult then reports a
                // failure.
                TransferID = QMService.Proxy.DownloadQUEFileEx2(QuestionnaireID, UseCompression, out _fileSize, out _serverFileHash, out methodResult);
                if (methodResult.Success)
                {
                    return true;
                }
                else
                {
                    LastException = new Model.Exceptions.TransferInitializationFailedException(this, methodResult.ExceptionMessage, methodResult.ExceptionClass, methodResult.ErrorCode);
                    this.FinalizeTransferOnException(true);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Only the first error is kept. If LastException is already set, this exception is
                // neither logged nor finalized again, but the out values are still assigned, as C#
                // requires before returning.
                if (LastException is null)
                {
                    LastException = new Model.Exceptions.TransferInitializationFailedException(this, ex);
                    NLog.LogManager.GetLogger("DataManagetClient").Error(ex);
                    this.FinalizeTransferOnException(true);
                }
                _serverFileHash = "";
                _fileSize = 0;
                return false;
            }
        }
        #endregion


    }
}
