/*
 * Holds a SqlCommand with no connection, plus a collection writing straight into that command's
 * parameters; VxDbClient gives it connection, transaction and timeout only when it is used as an
 * adapter command.
 */
using System;
using System.Data.SqlClient;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// An insert, update or delete command handed to VxDbClient.UpdateFromSelectWithTable.
    /// </summary>
    public class VxDbCommand
    {
        private SqlCommand m_command;
        private VxDbParameterCollection m_parameters;

        public VxDbCommand(VxDbType _type, string _sql)
        {
            m_command = new SqlCommand(_sql);
            m_parameters = new VxDbParameterCollection(m_command.Parameters);
        }

        public VxDbParameterCollection Parameters
        {
            get { return m_parameters; }
        }

        internal SqlCommand Command
        {
            get { return m_command; }
        }
    }
}
