using System;
using System.Runtime.Serialization;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Exception, if the web server could not publish the transferred file.
    /// </summary>
    [Serializable()]
    public class PublishingFailedException : QmWebServiceAsyncException
    {
        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public PublishingFailedException(FileTransfer _transfer)
            : base(_transfer)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public PublishingFailedException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public PublishingFailedException(FileTransfer _transfer, Exception _innerException)
            : base(_transfer, _innerException)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_webExceptionMsg">Message of the web exception</param>
        /// <param name="_webExceptionClass">Type of the exception</param>
        /// <param name="_errorCode">Numerical error code</param>
        public PublishingFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode)
            : base(_transfer, _webExceptionMsg, _webExceptionClass, _errorCode)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_webExceptionMsg">Message of the web exception</param>
        /// <param name="_webExceptionClass">Type of the exception</param>
        /// <param name="_errorCode">Numerical error code</param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public PublishingFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _webExceptionMsg, _webExceptionClass, _errorCode, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_webExceptionMsg">Message of the web exception</param>
        /// <param name="_webExceptionClass">Type of the exception</param>
        /// <param name="_errorCode">Numerical error code</param>
        /// <param name="_innerException">Inner exception</param>
        public PublishingFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, Exception _innerException)
            : base(_transfer, _webExceptionMsg, _webExceptionClass, _errorCode, _innerException)
        {
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Returns the message of this exception according to the current culture
        /// </summary>
        /// <returns>Returns a valid string <seealso cref="System.String"/></returns>
        public override string ErrorMessage()
        {
            // The key takes no arguments, so no location word is added; any placeholder in the
            // resource would be returned as literal text. Overriding here means the 503 mapping
            // and the remote message from QmWebServiceException.ErrorMessage are never used for
            // publishing failures.
            return GetErrorMsg("TransferManager_PublishingFailedException");
        }
        #endregion
    }
}
