// Stand-in for the unified-security (USM) client library, whose service and database can't be
// had here. It answers from a USM database reached by the connection string it is given, on two
// tables of its own:
//   USM_Context (ContextName, CompanyName)
//   USM_Permission (ContextName, Application, UserName, Permission, ObjectType, Hierarchy)
// A permission holds on its hierarchy ("0,gd_system,CONTEXT,CO5") and on everything under it; an
// ADMINISTRATOR permission makes the user administrator of the context's application. It grants
// nothing that the database doesn't hold.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Torrira.UnifiedSecurity.Client
{
    public class RoleSecurity : IDisposable
    {
        private SqlConnection m_connection;

        public RoleSecurity(string _connectionString)
        {
            m_connection = new SqlConnection(_connectionString);
        }

        public bool IsAdministrator(string _context, string _application, string _userName)
        {
            return Count("SELECT COUNT(*) FROM USM_Permission WHERE ContextName = @Context AND Application = @Application AND UserName = @UserName AND Permission = 'ADMINISTRATOR'",
                _context, _application, _userName, null, null, null) > 0;
        }

        public bool HasUserRightOnObject(string _context, string _application, string _userName, string _permission, string _objectType, string _hierarchy)
        {
            return Count("SELECT COUNT(*) FROM USM_Permission WHERE ContextName = @Context AND Application = @Application AND UserName = @UserName"
                + " AND Permission = @Permission AND ObjectType = @ObjectType AND (@Hierarchy = Hierarchy OR @Hierarchy LIKE Hierarchy + ',%')",
                _context, _application, _userName, _permission, _objectType, _hierarchy) > 0;
        }

        /// <summary>
        /// The context's row (ContextName, CompanyName).
        /// </summary>
        public DataSet GetContextInfo(string _context)
        {
            SqlDataAdapter adapter = new SqlDataAdapter(Command("SELECT ContextName, CompanyName FROM USM_Context WHERE ContextName = @Context", _context, null, null, null, null, null));
            DataSet result = new DataSet();
            adapter.Fill(result);
            return result;
        }

        /// <summary>
        /// The stand-in's store keeps passwords as they are, so there is nothing to decrypt.
        /// </summary>
        public static string DecryptPassword(string _password)
        {
            return _password;
        }

        private SqlCommand Command(string _sql, string _context, string _application, string _userName, string _permission, string _objectType, string _hierarchy)
        {
            SqlCommand command = new SqlCommand(_sql, m_connection);
            string[] names = { "@Context", "@Application", "@UserName", "@Permission", "@ObjectType", "@Hierarchy" };
            string[] values = { _context, _application, _userName, _permission, _objectType, _hierarchy };
            for (int i = 0; i < names.Length; i++)
            {
                if (_sql.Contains(names[i]))
                    command.Parameters.AddWithValue(names[i], (object)values[i] ?? DBNull.Value);
            }
            return command;
        }

        private int Count(string _sql, string _context, string _application, string _userName, string _permission, string _objectType, string _hierarchy)
        {
            SqlCommand command = Command(_sql, _context, _application, _userName, _permission, _objectType, _hierarchy);
            m_connection.Open();
            try
            {
                return Convert.ToInt32(command.ExecuteScalar());
            }
            finally
            {
                m_connection.Close();
            }
        }

        public void Dispose()
        {
            if (m_connection != null)
            {
                m_connection.Dispose();
                m_connection = null;
            }
        }
    }
}
