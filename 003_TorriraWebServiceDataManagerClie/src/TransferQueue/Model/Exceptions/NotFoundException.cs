using System;
using System.Runtime.Serialization;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Exception is thrown if the file to be sended is no more available
    /// </summary>
    [Serializable()]
    public class NotFoundException : FileIOException
    {
        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public NotFoundException(FileTransfer _transfer)
            : base(_transfer)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public NotFoundException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public NotFoundException(FileTransfer _transfer, Exception _innerException)
            : base(_transfer, _innerException)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_location"><see cref="ExceptionLocation"/></param>
        public NotFoundException(FileTransfer _transfer, ExceptionLocation _location)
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
        public NotFoundException(FileTransfer _transfer, ExceptionLocation _location, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _location, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_location"><see cref="ExceptionLocation"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public NotFoundException(FileTransfer _transfer, ExceptionLocation _location, Exception _innerException)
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
            // This key is used for every missing-file case, whatever the inner exception. It takes
            // one format argument, the localized location word. Because the override replaces
            // FileIOException.ErrorMessage, a client-side inner exception is never shown here.
            return GetErrorMsg("TransferManager_FileNotFoundException", LocationAsString);
        }
        #endregion
    }
}
