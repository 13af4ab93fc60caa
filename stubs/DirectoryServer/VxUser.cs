// Stand-in for the directory server's client library (the server can't be had here): a user and
// the fields of its user page; Save writes the agenda settings back.
using System;
using System.Xml.Linq;

namespace DirectoryServer
{
    [Serializable]
    public class VxUser : IVxUser
    {
        private uint m_id;
        private uint m_status;
        private string m_name = "";
        private string m_firstName = "";
        private string m_lastName = "";
        private string m_title = "";
        private int m_timeZone;
        private string m_agendaNote = "";
        private int m_maxAgendaAppointments;

        public VxUser()
        {
        }

        internal VxUser(string _name)
        {
            m_name = _name;
        }

        /// <summary>
        /// Reads the user of an id, or of the alias of that id.
        /// </summary>
        public void Load(DirectoryServerClient _client, uint _id)
        {
            XElement user = DirectoryStore.Find(_id);
            if (user == null)
            {
                throw new ArgumentException("Unknown user " + _id);
            }
            user = DirectoryStore.Target(user);
            Func<string, string> field = n => DirectoryStore.Field(user, PageType.User, n) ?? "";
            m_id = DirectoryStore.Id(user);
            m_status = DirectoryStore.State(user);
            m_name = DirectoryStore.Name(user);
            m_firstName = field("FirstName");
            m_lastName = field("LastName");
            m_title = field("Title");
            m_timeZone = DirectoryStore.Int(field("TimeZone"));
            m_agendaNote = field("AgendaNote");
            m_maxAgendaAppointments = DirectoryStore.Int(field("MaxAgendaAppointments"));
        }

        public void Save()
        {
            XElement user = DirectoryStore.Find(m_id);
            DirectoryStore.SetField(user, PageType.User, "AgendaNote", m_agendaNote);
            DirectoryStore.SetField(user, PageType.User, "MaxAgendaAppointments", m_maxAgendaAppointments.ToString());
            DirectoryStore.Save();
        }

        public uint ID
        {
            get { return m_id; }
        }

        public uint Status
        {
            get { return m_status; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string FirstName
        {
            get { return m_firstName; }
        }

        public string LastName
        {
            get { return m_lastName; }
        }

        public string Title
        {
            get { return m_title; }
        }

        public string FullName
        {
            get { return (m_firstName + " " + m_lastName).Trim(); }
        }

        public int TimeZone
        {
            get { return m_timeZone; }
        }

        public string AgendaNote
        {
            get { return m_agendaNote; }
            set { m_agendaNote = value; }
        }

        public int MaxAgendaAppointments
        {
            get { return m_maxAgendaAppointments; }
            set { m_maxAgendaAppointments = value; }
        }
    }
}
