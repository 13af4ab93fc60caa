using System.Runtime.Serialization;
using System;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Main Input/Output exception during the transfer.
    /// </summary>
    [Serializable()]
    public class FileIOException : FileTransferException
    {
        #region Initialize
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public FileIOException(FileTransfer _transfer)
            : base(_transfer)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public FileIOException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public FileIOException(FileTransfer _transfer, Exception _innerException)
            : base(_transfer, _innerException)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_location"><see cref="ExceptionLocation"/></param>
        public FileIOException(FileTransfer _transfer, ExceptionLocation _location)
            : base(_transfer, _location)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_location"><see cref="ExceptionLocation"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public FileIOException(FileTransfer _transfer, ExceptionLocation _location, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _location, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_location"><see cref="ExceptionLocation"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public FileIOException(FileTransfer _transfer, ExceptionLocation _location, Exception _innerException)
            : base(_transfer, _location, _innerException)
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
            // Only a client-side failure with a wrapped cause shows that cause in full, stack
            // trace included, so the user sees the real local I/O error. A server-side failure, or
            // one with no inner exception, falls through to the localized text. NotFoundException
            // overrides this method, so it never takes this branch.
            if (InnerException != null && Location == ExceptionLocation.Client) {
                return InnerException.ToString();
            }
            // The resource string must contain a {0} placeholder, which is filled with the
            // localized client or server word. If the string holds a higher index such as {1},
            // string.Format throws FormatException while the message is being built.
            return GetErrorMsg("TransferManager_FileIOException", LocationAsString);
        }
        #endregion
    }
}
