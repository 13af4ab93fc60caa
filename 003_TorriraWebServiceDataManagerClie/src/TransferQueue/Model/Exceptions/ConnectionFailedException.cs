using System;
using System.Runtime.Serialization;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Exception is thrown if the destination is not available or not reachable.
    /// </summary>
    [Serializable()]
    public class ConnectionFailedException : QmWebServiceAsyncException
    {
        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public ConnectionFailedException(FileTransfer _transfer)
            : base(_transfer)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public ConnectionFailedException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public ConnectionFailedException(FileTransfer _transfer, Exception _innerException)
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
        public ConnectionFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode)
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
        public ConnectionFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, SerializationInfo _info, StreamingContext _context)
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
        public ConnectionFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, Exception _innerException)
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
            // This key is also what QmWebServiceException returns when the server reports error
            // code 503, so an unreachable server and a 503 reply show the user the same text.
            // ConnectionFailedException does not override ToString, so the error code, remote
            // class and remote message still appear in diagnostic output even though ErrorMessage
            // hides them. Location is always Server here, because every constructor path runs
            // through QmWebServiceException.
            return GetErrorMsg("TransferManager_ConnectionFailedException");
        }
        #endregion
    }
}
