using System;
using System.Runtime.Serialization;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Main web service exception.
    /// Will be created according to these remote exceptions that occure on the server during asynchron file transfer.
    /// </summary>
    [Serializable()]
    public class QmWebServiceException : FileTransferException
    {
        #region Fields

        /// <summary><see cref="ErrorCode"/></summary>
        protected int errorCode;
        /// <summary><see cref="WebExceptionClass"/></summary>
        protected string webExceptionClass;
        /// <summary><see cref="WebExceptionMsg"/></summary>
        protected string webExceptionMsg;
        #endregion

        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public QmWebServiceException(FileTransfer _transfer)
            : base(_transfer, ExceptionLocation.Server)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public QmWebServiceException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, ExceptionLocation.Server, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public QmWebServiceException(FileTransfer _transfer, Exception _innerException)
            : base(_transfer, ExceptionLocation.Server, _innerException)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_webExceptionMsg">Message of the web exception</param>
        /// <param name="_webExceptionClass">Type of the exception</param>
        /// <param name="_errorCode">Numerical error code</param>
        public QmWebServiceException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode)
            : base(_transfer, ExceptionLocation.Server)
        {
            // These three fields are the only place the remote error details are kept. The
            // constructors that take no web details leave errorCode at 0 and both strings null. As
            // a result, ErrorMessage returns null, and ToString prints "ErrorCode:0 -> " followed
            // by an empty remote message.
            this.errorCode = _errorCode;
            webExceptionMsg = _webExceptionMsg;
            webExceptionClass = _webExceptionClass;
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
        public QmWebServiceException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _info, _context)
        {
            // This overload passes no location to the base, so the chain in FileTransferException
            // selects Client. Every other constructor here passes Server explicitly. Location and
            // LocationAsString can therefore report Client for a web service exception built this
            // way.
            this.errorCode = _errorCode;
            webExceptionMsg = _webExceptionMsg;
            webExceptionClass = _webExceptionClass;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_webExceptionMsg">Message of the web exception</param>
        /// <param name="_webExceptionClass">Type of the exception</param>
        /// <param name="_errorCode">Numerical error code</param>
        /// <param name="_innerException">Inner exception</param>
        public QmWebServiceException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, Exception _innerException)
            : base(_transfer, ExceptionLocation.Server, _innerException)
        {
            // The inner exception is stored by the base as InnerException. ErrorMessage then
            // appends it to the remote message.
            this.errorCode = _errorCode;
            webExceptionMsg = _webExceptionMsg;
            webExceptionClass = _webExceptionClass;
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Returns the contens of the exception as a string
        /// </summary>
        /// <returns>Returns a valid string <seealso cref="System.String"/></returns>
        public override string ToString()
        {
            // The base output already includes ErrorMessage() and the location. This adds the raw
            // remote details, for example "ErrorCode:500 -> System.IO.IOException" followed by the
            // remote message on the next line.
            return base.ToString() + Environment.NewLine +
                "ErrorCode:" + errorCode.ToString() + " -> " + webExceptionClass + Environment.NewLine + webExceptionMsg;
        }

        /// <summary>
        /// Returns the message of this exception according to the current culture
        /// </summary>
        /// <returns>Returns a valid string <seealso cref="System.String"/></returns>
        public override string ErrorMessage()
        {
            // Error code 503 is checked before the remote message, so the user gets the localized
            // connection text instead of the server's own wording. Any other code, including 0,
            // falls through to webExceptionMsg.
            if (errorCode == 503) {
                return GetErrorMsg("TransferManager_ConnectionFailedException");
            }
            // When there is an inner exception, the returned text is the remote message, a line
            // break, and the full ToString of the inner exception, stack trace included. If
            // webExceptionMsg is null, the text simply starts with the line break.
            if (InnerException != null) {
                return webExceptionMsg + Environment.NewLine + InnerException.ToString();
            }
            return webExceptionMsg;
        }
        #endregion
    }
}
