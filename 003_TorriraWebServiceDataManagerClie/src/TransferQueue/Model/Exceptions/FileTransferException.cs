using System;
using System.Runtime.Serialization;
using Zennerio.Resources;

namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Main file transfer exception
    /// </summary>
    [Serializable()]
    public abstract class FileTransferException : ApplicationException
    {
        #region Fields
        /// <summary><see cref="Transfer"/></summary>
        protected FileTransfer transfer;
        /// <summary><see cref="Location"/></summary>
        private ExceptionLocation location;
        #endregion

        #region Initialize

        ///<summary>
        /// Constructor
        ///</summary>
        ///<param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        public FileTransferException(FileTransfer _transfer)
            : this(_transfer, ExceptionLocation.Client)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public FileTransferException(FileTransfer _transfer, SerializationInfo _info, StreamingContext _context)
            : this(_transfer, ExceptionLocation.Client, _info, _context)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public FileTransferException(FileTransfer _transfer, Exception _innerException)
            : this(_transfer, ExceptionLocation.Client, _innerException)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_location"><see cref="ExceptionLocation"/></param>
        public FileTransferException(FileTransfer _transfer, ExceptionLocation _location)
        {
            // This overload calls the parameterless ApplicationException constructor, so Message
            // falls back to the framework default and InnerException is null. Callers that need
            // readable text must use ErrorMessage instead of Message.
            transfer = _transfer;
            location = _location;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_location"><see cref="ExceptionLocation"/></param>
        /// <param name="_info"><see cref="System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="_context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>
        public FileTransferException(FileTransfer _transfer, ExceptionLocation _location, SerializationInfo _info, StreamingContext _context)
            : base(_info, _context)
        {
            // The transfer and location are supplied by the caller rather than being read back
            // from _info. Only the base exception state is restored from the serialization data.
            transfer = _transfer;
            location = _location;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_transfer"><see cref="FileTransferException.Transfer"/> <seealso cref="FileTransfer"/></param>
        /// <param name="_location"><see cref="ExceptionLocation"/></param>
        /// <param name="_innerException"><see cref="System.Exception"/> <seealso cref="System.Exception"/></param>
        public FileTransferException(FileTransfer _transfer, ExceptionLocation _location, Exception _innerException)
            : base("", _innerException)
        {
            // The empty string sets Message to empty rather than the framework default. The
            // readable text comes from ErrorMessage, and ToString adds that text.
            transfer = _transfer;
            location = _location;
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Returns the message of this exception according to the current culture
        /// </summary>
        /// <returns>Returns a valid string <seealso cref="System.String"/></returns>
        public abstract string ErrorMessage();

        /// <summary>
        /// Holds the information location (<see cref="ExceptionLocation.Client"/> or
        /// <see cref="ExceptionLocation.Server"/>).
        /// </summary>
        public ExceptionLocation Location
        {
            // The value is fixed at construction and has no setter. The overloads that take no
            // location set it to Client, while the QmWebServiceException overloads pass Server.
            get { return location; }
        }

        /// <summary>
        /// Holds the information location (client or server) as a string.
        /// Client: If this exception was issued on client side
        /// Server: If this exception was issued on server side
        /// </summary>
        public string LocationAsString
        {
            get
            {
                // Only Client maps to the client word. Any other enum value, including Server,
                // produces the server word.
                if (location == ExceptionLocation.Client) {
                    return ResourceProvider.GetString("TransferManager_ExceptionLocationClient");
                }
                return ResourceProvider.GetString("TransferManager_ExceptionLocationServer");
            }
        }

        /// <summary>
        /// helper to get an exception message out of the resource manager for exceptions.
        /// </summary>
        /// <param name="_ressourceName">name of ressource</param>
        /// <param name="_params">Params</param>
        /// <returns>Returns a string <seealso cref="System.String"/></returns>
        protected string GetErrorMsg(string _ressourceName, params string[] _params)
        {
            // An empty _params array is passed through to string.Format. With no arguments, any
            // {0} in the resource throws FormatException; with arguments, placeholder indexes
            // beyond the array length also throw.
            return string.Format(ResourceProvider.GetString(_ressourceName), _params);
        }

        /// <summary>
        /// helper to get an exception message out of the resource manager for exceptions.
        /// </summary>
        /// <param name="_ressourceName">name of ressource</param>
        /// <returns>Returns a string <seealso cref="System.String"/></returns>
        protected string GetErrorMsg(string _ressourceName)
        {
            // Without arguments, this returns the resource unformatted. Literal braces in the text
            // are kept as they are and cannot cause a FormatException.
            return ResourceProvider.GetString(_ressourceName);
        }

        /// <summary>
        /// Returns the contens of the exception as a string
        /// </summary>
        /// <returns>Returns a valid string <seealso cref="System.String"/></returns>
        public override string ToString()
        {
            // ErrorMessage is called virtually, so subclasses shape this text. If an override
            // itself calls ToString on this exception, the two calls recurse. The FileIOException
            // and QmWebServiceException overrides call ToString only on InnerException, so they do
            // not.
            return base.ToString() + " :-: " + ErrorMessage() + " :-: Location = " + Location.ToString();
        }
        #endregion
    }
}
