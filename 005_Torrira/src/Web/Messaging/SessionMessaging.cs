using System;
using System.Collections.Generic;
using Torrira.Resources.ResourceManager;
using System.Data;

namespace Torrira.Web.Messaging {
    /// <summary>
    /// Per-session inbox keyed by message Guid. newMessageCount must equal the number of stored
    /// messages whose IsViewed is false. Only this class's methods keep that count right: setting
    /// IsViewed directly on a message makes it drift.
    /// </summary>
    [Serializable()]
    public class SessionInBox {
        #region Variables
        private Dictionary<Guid, SessionInBoxMessage> _messages;

        private string _sessionID = "";
        private int newMessageCount;
        private ResourceManager resManager;
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Parameterless constructor that leaves _messages null. Any method called on an instance
        /// built this way throws NullReferenceException.
        /// </summary>
        private SessionInBox() {
        }

        public SessionInBox(string _sessionID) {
            this._sessionID = _sessionID;
            this._messages = new Dictionary<Guid, SessionInBoxMessage>();
        }

        public SessionInBox(string _sessionID, ResourceManager _resManager) {
            this._sessionID = _sessionID;
            this._messages = new Dictionary<Guid, SessionInBoxMessage>();
            this.resManager = _resManager;
        }
        #endregion Constructors

        #region Properties
        public string SessionID {
            get {
                return this._sessionID;
            }
            set {
                this._sessionID = value;
            }
        }

        public bool HasNewMessages {
            get {
                return this.newMessageCount > 0;
            }
        }

        public int NewMessagesCount {
            get {
                return this.newMessageCount;
            }
        }
        #endregion Properties

        #region Messaging Methods
        /// <summary>
        /// A null message returns false and leaves the inbox unchanged. A duplicate GuidMessage
        /// makes Dictionary.Add throw ArgumentException before the counter changes. The counter
        /// counts every added message as new, even one already marked IsViewed.
        /// </summary>
        public bool AddNewMessage(SessionInBoxMessage _message) {
            if (_message != null) {
                this._messages.Add(_message.GuidMessage, _message);
                this.newMessageCount = this.newMessageCount + 1;

                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// The counter is lowered only for an unviewed message, which keeps it equal to the number
        /// of unread messages left.
        /// </summary>
        public bool RemoveMessage(Guid _guidMessage) {
            if (this._messages.Count > 0 && this._messages.ContainsKey(_guidMessage)) {
                if (!this._messages[_guidMessage].IsViewed)
                    this.newMessageCount = this.newMessageCount - 1;
                _messages.Remove(_guidMessage);

                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// A string that does not parse as a Guid, or a null, is caught and returns false instead
        /// of throwing.
        /// </summary>
        public bool RemoveMessage(String _guidMessage) {
            try {
                Guid _guid = new System.Guid(_guidMessage);

                return this.RemoveMessage(_guid);
            }
            catch {
                return false;
            }
        }

        public bool RemoveMessage(SessionInBoxMessage _message) {
            return _message != null ? RemoveMessage(_message.GuidMessage) : false;
        }

        public SessionInBoxMessage GetMessage(Guid _guidMessage) {
            if (this._messages.Count > 0) {
                SessionInBoxMessage _message;

                if (this._messages.TryGetValue(_guidMessage, out _message))
                    return _message;
                else
                    return null;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// A string that does not parse as a Guid returns null instead of throwing.
        /// </summary>
        public SessionInBoxMessage GetMessage(String _guidMessage) {
            try {
                Guid _guid = new Guid(_guidMessage);
                return this.GetMessage(_guid);
            }
            catch {
                return null;
            }
        }

        public bool MarkMessageState(Guid _guidMessage, bool _isRead) {
            if (this._messages.Count > 0) {
                SessionInBoxMessage _message = this.GetMessage(_guidMessage);

                if (_message != null) {
                    // The counter changes only on a real state change, so marking a message read
                    // twice lowers it once.
                    if (_message.IsViewed != _isRead) {
                        _message.IsViewed = _isRead;

                        if (!_isRead)
                            this.newMessageCount = ++this.newMessageCount;
                        else
                            this.newMessageCount = --this.newMessageCount;
                    }

                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Unlike the other string overloads, a string that does not parse as a Guid throws
        /// FormatException here.
        /// </summary>
        public bool MarkMessageState(String _guidMessage, bool _isRead) {
            return this.MarkMessageState(new Guid(_guidMessage), _isRead);
        }

        /// <summary>
        /// Returns one Messages table with every message, and Sender, Subject and Body translated
        /// into _language. Row order follows the dictionary's enumeration order, not the
        /// timestamps. ImportanceLevel holds IsUrgent and MessageState holds IsViewed.
        /// </summary>
        public DataSet GetMessages(String _language) {
            DataSet _data = new DataSet();
            DataTable _messagesTable = _data.Tables.Add("Messages");

            _messagesTable.Columns.Add("ID", typeof(System.Guid));
            _messagesTable.Columns.Add("TimeStamp", typeof(DateTime));
            _messagesTable.Columns.Add("Sender", typeof(String));
            _messagesTable.Columns.Add("Subject", typeof(String));
            _messagesTable.Columns.Add("Body", typeof(String));
            _messagesTable.Columns.Add("ImportanceLevel", typeof(bool));
            _messagesTable.Columns.Add("MessageState", typeof(bool));

            if (this._messages.Count > 0) {
                foreach (SessionInBoxMessage _message in this._messages.Values) {
                    _messagesTable.Rows.Add(new object[] { _message.GuidMessage, 
                                                               _message.DateTimeSession, 
                                                               this.resourceManager.GetStringTranslated(_message.Sender, _language),
                                                               this.resourceManager.GetStringTranslated(_message.Subject, _language), 
                                                               this.resourceManager.GetStringTranslated(_message.Body, _language), 
                                                               _message.IsUrgent, 
                                                               _message.IsViewed });
                }
            }

            return _data;
        }
        
        /// <summary>
        /// Same schema as GetMessages, with only the unviewed messages. Listing them does not mark
        /// them read.
        /// </summary>
        public DataSet GetNewMessages(String _language) {
            DataSet _data = new DataSet();
            DataTable _messagesTable = _data.Tables.Add("Messages");

            _messagesTable.Columns.Add("ID", typeof(System.Guid));
            _messagesTable.Columns.Add("TimeStamp", typeof(DateTime));
            _messagesTable.Columns.Add("Sender", typeof(String));
            _messagesTable.Columns.Add("Subject", typeof(String));
            _messagesTable.Columns.Add("Body", typeof(String));
            _messagesTable.Columns.Add("ImportanceLevel", typeof(bool));
            _messagesTable.Columns.Add("MessageState", typeof(bool));

            if (this._messages.Count > 0) {
                foreach (SessionInBoxMessage _message in this._messages.Values) {
                    if (!_message.IsViewed) {
                        _messagesTable.Rows.Add(new object[] { _message.GuidMessage, 
                                                                   _message.DateTimeSession, 
                                                                   this.resourceManager.GetStringTranslated(_message.Sender, _language),
                                                                   this.resourceManager.GetStringTranslated(_message.Subject, _language), 
                                                                   this.resourceManager.GetStringTranslated(_message.Body, _language), 
                                                                   _message.IsUrgent, 
                                                                   _message.IsViewed });
                    }
                }
            }

            return _data;
        }

        #endregion Messaging Methods

        #region Personalization and Tools
        /// <summary>
        /// Uses the manager passed to the constructor if there was one. Otherwise it is fetched
        /// from the shared InternationalService on first use and cached.
        /// </summary>
        public ResourceManager resourceManager {
            get {
                if (this.resManager == null) {
                    try {
                        this.resManager = Torrira.Service.InternationalService.Instance.RessourceManagerInstance;
                    }
                    catch (Exception _exception) {
                        // Rethrowing with throw _exception resets the exception's stack trace to
                        // this line.
                        throw _exception;
                    }
                }

                return this.resManager;
            }
        }
        #endregion Personalization and Tools

        #region Methods

        /// <summary>
        /// Registers Directory Event
        /// </summary>
        public void RegisterDirectoryServerEvents(DirectoryServer.DirectoryServerClient _dirServerClient) {
            if (_dirServerClient != null) {
                _dirServerClient.OnItemMessageAdv += new DirectoryServer.DS_ItemMessageEventHandlerAdv(OnItemMessageEventHandlerAdv);
            }
        }

        /// <summary>
        /// Adds an inbox message for a directory item message event
        /// </summary>
        public void OnItemMessageEventHandlerAdv(DirectoryServer.DirectoryServerClient oSender, DirectoryServer.Event _event) {
            // The subject is built in steps. For an item named Sales with ID 7 it becomes "Message
            // regarding Project - (Sales) for User 7".
            string strSubject = "Message regarding ";
            string strProject = string.Empty;
            string strUsername = "for User {0}";
            string strMessage = "Project - ({0}) ";

            // GetItem's result is used without a null check, so an event whose parent item cannot
            // be found throws here.
            DirectoryServer.DirectoryItem oItem = oSender.GetItem(_event.ParentId);

            strSubject = strSubject + string.Format(strMessage, oItem.Name);

            // The user part is added only when the item name is not blank after trimming.
            if (oItem.Name.Trim() != string.Empty) {
                strProject = strProject + string.Format(strUsername, oItem.ID);
                strSubject = strSubject + strProject;
            }
            this.AddNewMessage(new SessionInBoxMessage(_event.UserName, strSubject, _event.Description));
        }
        #endregion Methods
    }
    /// <summary>
    /// One inbox entry. Its Guid and timestamp are set only by the parameterised constructors. The
    /// parameterless constructor leaves Guid.Empty, so two such messages collide as dictionary keys
    /// in the inbox.
    /// </summary>
    [Serializable()]
    public class SessionInBoxMessage {
        #region Variables
        private Guid _guidMessage;
        private DateTime _dateTime;
        private string _subject;
        private string _body;
        private string _sender;
        private bool _viewed = false;
        private bool _urgent = false;
        #endregion Variables

        #region Constructors
        public SessionInBoxMessage() {

        }

        public SessionInBoxMessage(string _sender, string _subject, string _body) {
            this._guidMessage = Guid.NewGuid();
            // The timestamp is local time, taken when the message is built.
            this._dateTime = DateTime.Now;
            this._sender = _sender;
            this._subject = _subject;
            this._body = _body;
        }

        public SessionInBoxMessage(string _sender, string _subject, string _body, bool _urgent) {
            this._guidMessage = Guid.NewGuid();
            this._dateTime = DateTime.Now;
            this._sender = _sender;
            this._subject = _subject;
            this._body = _body;
            this._urgent = _urgent;
        }

        #endregion Constructors

        #region Properties
        public Guid GuidMessage {
            get {
                return this._guidMessage;
            }
        }

        public DateTime DateTimeSession {
            get {
                return this._dateTime;
            }
        }

        public string Sender {
            get {
                return this._sender;
            }
            set {
                this._sender = value;
            }
        }

        public string Subject {
            get {
                return this._subject;
            }
            set {
                this._subject = value;
            }
        }

        public string Body {
            get {
                return this._body;
            }
            set {
                this._body = value;
            }
        }

        public bool IsUrgent {
            get {
                return this._urgent;
            }
            set {
                this._urgent = value;
            }
        }

        public bool IsViewed {
            get {
                return this._viewed;
            }
            set {
                this._viewed = value;
            }
        }

        /// <summary>
        /// Read-only view of the same flag as IsViewed.
        /// </summary>
        public bool HasViewed {
            get {
                return this._viewed;
            }
        }
        #endregion Properties
    }
}
