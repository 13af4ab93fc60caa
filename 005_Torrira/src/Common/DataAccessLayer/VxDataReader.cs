/*
 * Wraps a DbDataReader and forwards each member to it one for one. Rows are read by calling Read
 * until it returns false, then reading fields by index or by name. Close and Dispose both pass
 * straight to the wrapped reader.
 */
using System;
using System.Data.Common;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// Forward-only rows of a query. Closing it closes the connection the client opened for it.
    /// </summary>
    public class VxDataReader : IDisposable
    {
        private DbDataReader m_reader;

        /// <summary>
        /// The constructor is internal, so only code in this assembly builds one around a reader it
        /// opened.
        /// </summary>
        internal VxDataReader(DbDataReader _reader)
        {
            m_reader = _reader;
        }

        public int FieldCount
        {
            get { return m_reader.FieldCount; }
        }

        public object this[int _index]
        {
            get { return m_reader[_index]; }
        }

        public object this[string _name]
        {
            get { return m_reader[_name]; }
        }

        /// <summary>
        /// Read is called once before the first field is read; it moves to the next row and returns
        /// false after the last.
        /// </summary>
        public bool Read()
        {
            return m_reader.Read();
        }

        public string GetName(int _index)
        {
            return m_reader.GetName(_index);
        }

        public int GetOrdinal(string _name)
        {
            return m_reader.GetOrdinal(_name);
        }

        public object GetValue(int _index)
        {
            return m_reader.GetValue(_index);
        }

        /// <summary>
        /// GetString, GetInt32 and GetInt64 do not convert, so a NULL or a column of another type
        /// throws, whereas GetValue returns DBNull or the boxed value.
        /// </summary>
        public string GetString(int _index)
        {
            return m_reader.GetString(_index);
        }

        public int GetInt32(int _index)
        {
            return m_reader.GetInt32(_index);
        }

        public long GetInt64(int _index)
        {
            return m_reader.GetInt64(_index);
        }

        public void Close()
        {
            m_reader.Close();
        }

        public void Dispose()
        {
            m_reader.Dispose();
        }
    }
}
