// Stand-in for the directory server's client library (the server can't be had here): a list of
// items as a table.
using System;
using System.Data;

namespace DirectoryServer
{
    [Serializable]
    public class DirectoryDataList
    {
        private DataTable m_table;

        public DirectoryDataList(DataTable _table)
        {
            m_table = _table;
        }

        public DataTable Datatable
        {
            get { return m_table; }
        }
    }
}
