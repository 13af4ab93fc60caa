using System;
using System.Runtime.Serialization;
using System.IO;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Transfer initialization failed - the server could not create temp destination correctly.
    /// </summary>
    [Serializable()]
    public class TransferInitializationFailedException : QmWebServiceException
    {
        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public TransferInitializationFailedException(FileTransfer _transfer)
            : base(_transfer)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public TransferInitializationFailedException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public TransferInitializationFailedException(FileTransfer _transfer, Exception _innerException)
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
        public TransferInitializationFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode)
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
        public TransferInitializationFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, SerializationInfo _info, StreamingContext _context)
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
        public TransferInitializationFailedException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, Exception _innerException)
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
            // This matches only the exact string "System.IO.IOException". Derived I/O types and a
            // null class fall through to the plain text. As in the finalization case, error code
            // 503 does not produce the connection message, because the base ErrorMessage is never
            // called.
            if (webExceptionClass == "System.IO.IOException") {
                // The second line repeats the generic I/O text and fills {0} with the location
                // word. Both keys must exist in the resources for this combined message to read
                // correctly.
                return GetErrorMsg("TransferManager_TransferInitializationFailedException") + Environment.NewLine +
                    GetErrorMsg("TransferManager_FileIOException", LocationAsString);
            }
            // This single key covers all non-I/O server failures during initialization and takes
            // no format arguments.
            return GetErrorMsg("TransferManager_TransferInitializationFailedException");
        }
        #endregion
    }
}
