using System;
using System.Data;
using System.Data.SqlClient;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// The parameters of a VxDbCommand, each bound to a source column of the updated table.
    /// </summary>
    public class VxDbParameterCollection
    {
        private SqlParameterCollection m_parameters;

        internal VxDbParameterCollection(SqlParameterCollection _parameters)
        {
            m_parameters = _parameters;
        }

        /// <summary>
        /// _sqlDbType is a SqlDbType value (8 Int, 22 VarChar, 12 NVarChar, 2 Bit, 4 DateTime).
        /// </summary>
        public SqlParameter Add(string _name, int _sqlDbType, int _size, string _sourceColumn)
        {
            return m_parameters.Add(_name, (SqlDbType)_sqlDbType, _size, _sourceColumn);
        }
    }
}
