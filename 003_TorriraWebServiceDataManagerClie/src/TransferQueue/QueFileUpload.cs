using Torrira.WebService.Tools.Common;
namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    /// <summary>
    /// Class used to upload a *.qUe file to the server. *.qUe file are qre file which port the test mode.
    /// </summary>
    public class QueFileUpload
        : FileUpload
    {
        /// <summary>
        /// Sent to the server when the upload is initialized.
        /// </summary>
        protected bool isNewQuestionnaire;
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="QueFileUpload"/> class.
        /// </summary>
        /// <param name="_questionnaireID">The _questionnaire ID.</param>
        /// <param name="_questionnaireName">Name of the _questionnaire.</param>
        /// <param name="_fullFileName">The _full file name.</param>
        public QueFileUpload(int _questionnaireID, string _questionnaireName, string _fullFileName)
            :this(_questionnaireID, _questionnaireName, _fullFileName, false)
        {
        }

        public QueFileUpload(int _questionnaireID, string _questionnaireName, string _fullFileName, bool _isNewQuestionnaire)
            : base(_questionnaireID, _questionnaireName, _fullFileName)
        {
            this.isNewQuestionnaire = _isNewQuestionnaire;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Tries the initialize upload.
        /// </summary>
        protected override bool TryInitializeUpload()
        {
            try
            {
                QuestionnaireManager.MethodResult methodResult;
                // TransferID is stored even when the server reports a failure.
                TransferID = QMService.Proxy.InitializeQueUploadEx(UseCompression, isNewQuestionnaire, out methodResult);
                if (!methodResult.Success)
                {
                    LastException = new Model.Exceptions.TransferInitializationFailedException(this, methodResult.ExceptionMessage, methodResult.ExceptionClass, methodResult.ErrorCode);
                    this.FinalizeTransferOnException(true);
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // An exception already recorded is kept, and the transfer is not finalized or
                // logged again.
                if (LastException is null)
                {
                    LastException = new Model.Exceptions.TransferInitializationFailedException(this, ex);
                    NLog.LogManager.GetLogger("DataManagetClient").Error(ex);
                    this.FinalizeTransferOnException(true);
                }
                return false;
            }
        }

        /// <summary>
        /// The proxy event is shared by every upload. Unsubscribing here stops this instance from
        /// handling later publish completions. Setting Completed here is what releases the upload
        /// as the manager's current transfer.
        /// </summary>
        private void Proxy_PublishQUEFileEx3Completed(object sender, QuestionnaireManager.PublishQUEFileCompletedEventArgs _e)
        {
            try
            {
                if (!object.Equals(_e.UserState, this.transferIDHashCode))
                {
                    return;
                }
                QuestionnaireManager.MethodResult methodResult;
                //Check for WS explicit error
                //Retrieve a WSMethodResult object, otherwise, rebuild the same structure with the exception.
                methodResult = AsyncErrorHandler.IsAsyncCallOk(_e) ? _e.Result : RebuildWSErrorMsg(_e);
                QMService.Proxy.PublishQUEFileCompleted -= Proxy_PublishQUEFileEx3Completed;
                if (!methodResult.Success)
                {
                    LastException = new Model.Exceptions.PublishingFailedException(this, methodResult.ExceptionMessage, methodResult.ExceptionClass,methodResult.ErrorCode, _e.Error);
                    this.FinalizeTransferOnException(true);
                }
                else
                {
                    //This is the place where the process is Done!!!! not in the chunckUpload anymore.
                    Status = TransferState.Completed;
                }
            }
            catch (System.Exception ex)
            {
                // An earlier publish error is kept, and the transfer is not finalized or logged
                // again.
                if (LastException is null)
                {
                    LastException = new Model.Exceptions.PublishingFailedException(this, _e.Error);
                    this.FinalizeTransferOnException(true);
                    NLog.LogManager.GetLogger("DataManagetClient").Error(ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Publishes the in server.
        /// </summary>
        protected override void PublishInServer()
        {
            // When not connected, no publish call is made and the transfer is finalized with an error.
            try
            {
                if(QMService.IsConnected)
                {
                    // Subscribed before the async call starts so that the completion cannot arrive
                    // without a handler.
                    QMService.Proxy.PublishQUEFileCompleted += Proxy_PublishQUEFileEx3Completed;
                    QMService.Proxy.PublishQUEFileAsync(this.TransferID, this.QuestionnaireID, this.FileName, this.transferIDHashCode);
                }
                else
                {
                    LastException = new Model.Exceptions.PublishingFailedException(this, new System.InvalidOperationException("The service is not connected."));
                    this.FinalizeTransferOnException(true);
                }
            }
            catch (System.Exception ex)
            {
                LastException = new Model.Exceptions.PublishingFailedException(this,ex);
                this.FinalizeTransferOnException(true);
                NLog.LogManager.GetLogger("DataManagetClient").Error(ex);
            }
        }
    }
}
