// Stand-in for the directory server's client library (the server can't be had here): a server
// item (also a telephony server) and its pages.
using System;
using System.Linq;
using System.Xml.Linq;

namespace DirectoryServer
{
    [Serializable]
    public class VxServer : IVxProntoServer
    {
        private DirectoryServerClient m_client;
        private uint m_id;
        private string m_name;

        internal VxServer(DirectoryServerClient _client, XElement _server)
        {
            m_client = _client;
            m_id = DirectoryStore.Id(_server);
            m_name = DirectoryStore.Name(_server);
        }

        public string Name
        {
            get { return m_name; }
        }

        public DirectoryServerClient GetDirectoryServerClient()
        {
            return m_client;
        }

        /// <summary>
        /// The kind of the server's page at an index, 0 past the last.
        /// </summary>
        public uint GetKind(int _index)
        {
            return DirectoryStore.Find(m_id).Elements("Page").Select(p => (uint)p.Attribute("Kind")).Skip(_index).FirstOrDefault();
        }

        public bool HasKind(uint _kind)
        {
            return DirectoryStore.Page(DirectoryStore.Find(m_id), _kind) != null;
        }

        public string GetPagePropertyValue(uint _kind, string _property, string _default)
        {
            return DirectoryStore.Field(DirectoryStore.Find(m_id), _kind, _property) ?? _default;
        }
    }
}
