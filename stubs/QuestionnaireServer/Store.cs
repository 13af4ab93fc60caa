// Stand-in of the questionnaire server: the data folder (users.xml, then one folder per context holding DataSets
// written with WriteXml and plain files) and the session checks of every operation.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web.SessionState;

namespace QuestionnaireServer
{
    public class Store
    {
        public static string DataFolder;
        private static readonly object s_sync = new object();
        private HttpSessionState m_session;

        private Store(HttpSessionState _session)
        {
            m_session = _session;
        }

        public string User
        {
            get { return (string)m_session["User"]; }
        }

        public string[] Permissions
        {
            get { return ((string)m_session["Permissions"]).Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        /// <summary>Path of a file under the folder of the session's context; its folder is made when missing.</summary>
        public string PathOf(params string[] _parts)
        {
            string path = Path.Combine(DataFolder, (string)m_session["Context"], Path.Combine(_parts));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>Reads a DataSet file of the context into the tables described by "Table|Column:Type Column ...".</summary>
        public DataSet Load(string _file, params string[] _tables)
        {
            return Read(PathOf(_file), _tables);
        }

        public void Save(DataSet _data, string _file)
        {
            _data.WriteXml(PathOf(_file));
        }

        public int NextId()
        {
            string path = PathOf("NextId.txt");
            int id = File.Exists(path) ? int.Parse(File.ReadAllText(path)) : 1;
            File.WriteAllText(path, (id + 1).ToString());
            return id;
        }

        public static DataTable Table(string _spec)
        {
            string[] parts = _spec.Split('|');
            DataTable table = new DataTable(parts[0]);
            foreach (string column in parts[1].Split(' '))
            {
                string[] nameType = column.Split(':');
                table.Columns.Add(nameType[0], Type.GetType("System." + (nameType.Length > 1 ? nameType[1] : "String")));
            }
            return table;
        }

        public static DataSet Read(string _path, params string[] _tables)
        {
            DataSet data = new DataSet(Path.GetFileNameWithoutExtension(_path));
            foreach (string spec in _tables)
                data.Tables.Add(Table(spec));
            if (File.Exists(_path))
                data.ReadXml(_path, XmlReadMode.IgnoreSchema);
            return data;
        }

        public static string Hash(byte[] _data)
        {
            using (SHA1 sha = SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(_data));
        }

        /// <summary>Signs the session in when users.xml has the user with that password and context.</summary>
        public static bool Login(HttpSessionState _session, string _user, string _password, string _context)
        {
            _session.Clear();
            DataSet users = Read(Path.Combine(DataFolder, "users.xml"), "User|Name Password Contexts QLibPermissions");
            foreach (DataRow row in users.Tables[0].Rows)
            {
                if ((string)row["Name"] == _user && (string)row["Password"] == _password
                    && ((string)row["Contexts"]).Split(',').Select(_c => _c.Trim()).Contains(_context))
                {
                    _session["User"] = _user;
                    _session["Context"] = _context;
                    _session["Permissions"] = row["QLibPermissions"] as string ?? "";
                    return true;
                }
            }
            return false;
        }

        /// <summary>Runs an operation for the signed-in user, one at a time over the data folder.</summary>
        public static T Run<T>(HttpSessionState _session, Func<Store, T> _operation)
        {
            if (_session == null || _session["User"] == null)
                throw new Exception("User not authenticated");
            lock (s_sync)
                return _operation(new Store(_session));
        }

        public static void Run(HttpSessionState _session, Action<Store> _operation)
        {
            Run(_session, _store => { _operation(_store); return true; });
        }

        /// <summary>Runs an operation and reports its failure, the refusals included, in a MethodResult.</summary>
        public static MethodResult Call(HttpSessionState _session, Action<Store> _operation)
        {
            MethodResult result = new MethodResult();
            try
            {
                Run(_session, _operation);
                result.Success = true;
            }
            catch (Exception e)
            {
                result.ErrorCode = -1;
                result.ExceptionMessage = e.Message;
                result.ExceptionClass = e.GetType().FullName;
            }
            return result;
        }
    }
}
