using System;
using System.Runtime.Serialization;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Any asynchron web exception.
    /// Enables us later to distinguish them easily.
    /// </summary>
    [Serializable()]
    public class QmWebServiceAsyncException : QmWebServiceException
    {
        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public QmWebServiceAsyncException(FileTransfer _transfer)
            : base(_transfer)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public QmWebServiceAsyncException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public QmWebServiceAsyncException(FileTransfer _transfer, Exception _innerException)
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
        public QmWebServiceAsyncException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode)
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
        public QmWebServiceAsyncException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, SerializationInfo _info, StreamingContext _context)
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
        public QmWebServiceAsyncException(FileTransfer _transfer, string _webExceptionMsg, string _webExceptionClass, int _errorCode, Exception _innerException)
            : base(_transfer, _webExceptionMsg, _webExceptionClass, _errorCode, _innerException)
        {
        }
        #endregion
    }
}
