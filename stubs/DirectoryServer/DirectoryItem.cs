// Stand-in for the directory server's client library (the server can't be had here): one item of
// the directory, read when made.
using System;
using System.Linq;
using System.Xml.Linq;

namespace DirectoryServer
{
    [Serializable]
    public class DirectoryItem
    {
        private uint m_id;
        private uint m_parentId;
        private uint m_type;
        private string m_name = "";
        private uint[][] m_pages = new uint[0][];
        private string[] m_path = new string[0];

        public DirectoryItem(DirectoryServerClient _client, uint _id)
        {
            m_id = _id;
            XElement item = DirectoryStore.Find(_id);
            if (item != null)
            {
                m_parentId = DirectoryStore.ParentId(item);
                m_type = DirectoryStore.Type(item);
                m_name = DirectoryStore.Name(item);
                m_pages = item.Elements("Page").Select(p => new uint[] { (uint)p.Attribute("Kind"), (uint?)p.Attribute("Type") ?? 0 }).ToArray();
                m_path = item.AncestorsAndSelf("Item").Reverse().Select(DirectoryStore.Name).ToArray();
            }
        }

        public uint ID
        {
            get { return m_id; }
        }

        public uint ParentID
        {
            get { return m_parentId; }
        }

        public uint Type
        {
            get { return m_type; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public bool HasKind(uint _kind)
        {
            return m_pages.Any(p => p[0] == _kind);
        }

        /// <summary>
        /// The type of the item's page of a kind, 0 when it has none.
        /// </summary>
        public uint GetPageType(uint _kind)
        {
            return m_pages.Where(p => p[0] == _kind).Select(p => p[1]).FirstOrDefault();
        }

        /// <summary>
        /// The names of the items above, from the top, e.g. "System\Demo\Users".
        /// </summary>
        public string GetFullPath()
        {
            return string.Join("\\", m_path.Take(Math.Max(0, m_path.Length - 1)));
        }

        /// <summary>
        /// The full path with the item's own name, e.g. "System\Demo\Users\jdoe".
        /// </summary>
        public string GetFullPathName()
        {
            return string.Join("\\", m_path);
        }
    }
}
