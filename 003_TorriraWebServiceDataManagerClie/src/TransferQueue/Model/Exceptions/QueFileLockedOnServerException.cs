using System;
using System.Runtime.Serialization;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Exception is thrown if the questionnaire file is allready locked (in use) by any other client on
    /// the server.
    /// </summary>
    [Serializable()]
    public class QueFileLockedOnServerException : FileTransferException
    {
        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public QueFileLockedOnServerException(FileTransfer _transfer)
            : base(_transfer)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public QueFileLockedOnServerException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : base(_transfer, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public QueFileLockedOnServerException(FileTransfer _transfer, Exception _innerException)
            : base(_transfer, _innerException)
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
            // This uses a key from the questionnaire manager's resources rather than a
            // TransferManager key, and it takes no arguments. Location defaults to Client because
            // every constructor here omits it, even though the lock is held on the server.
            return GetErrorMsg("QuestionnaireManager_QuestionnaireLockedError");
        }
        #endregion
    }
}
