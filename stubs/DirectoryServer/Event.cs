// Stand-in for the directory server's client library (the server can't be had here): a message
// about an item, sent to the open sessions.
using System;

namespace DirectoryServer
{
    [Serializable]
    public class Event
    {
        private uint m_parentId;
        private string m_userName;
        private string m_description;

        public Event(uint _parentId, string _userName, string _description)
        {
            m_parentId = _parentId;
            m_userName = _userName;
            m_description = _description;
        }

        public uint ParentId
        {
            get { return m_parentId; }
        }

        public string UserName
        {
            get { return m_userName; }
        }

        public string Description
        {
            get { return m_description; }
        }
    }
}
