// Stand-in for the directory server's client library (the server can't be had here).
using System;

namespace DirectoryServer
{
    [Serializable]
    public class VxQuestionnaire : IVxQuestionnaire
    {
        private uint m_id;
        private string m_name;

        internal VxQuestionnaire(uint _id, string _name)
        {
            m_id = _id;
            m_name = _name;
        }

        public uint ID
        {
            get { return m_id; }
        }

        public string Name
        {
            get { return m_name; }
        }
    }
}
