/*
 * Creates a project's database from three inputs. It reads the system database and its connection
 * string from the primary SQL server of the system directory server. It takes the project's
 * connection string with its catalog cleared. It resolves the scripts folder under the application
 * folder. All of these go to CCDatabaseUpdater.CreateNewProjectDatabase. The shorter overload uses
 * the application base directory as that folder.
 */
using System;
using System.Data.SqlClient;
using Torrira.Data;
using Torrira.Installer;
using Torrira.Service;

namespace Torrira.Business.Project {
    public static class ProjectDatabaseCreator {

        public static void Create(int _interviewerProjectId, int _contextId, int _sqlServerId) {
            string _applicationFolder = AppDomain.CurrentDomain.BaseDirectory;
            Create(_interviewerProjectId, _contextId, _sqlServerId, _applicationFolder);
        }

        public static void Create(int _interviewerProjectId, int _contextId, int _sqlServerId, string _applicationFolder) {
            NLog.LogManager.GetLogger("Torrira.Business").Info("ProjectDatabaseCreator.Create Creating Project Database PID:" + _interviewerProjectId.ToString());
            // A null or empty folder falls back to the application base directory, so both
            // overloads end up with a usable root.
            if (String.IsNullOrEmpty(_applicationFolder)) {
                _applicationFolder = AppDomain.CurrentDomain.BaseDirectory;
            }
            var db = Torrira.Service.DirectoryServerService.Instance.GetSystemDirectoryServer(UInt32.MaxValue).GetPrimarySqlServer().SqlServer.SystemDatabase();
            var cs = Torrira.Service.DirectoryServerService.Instance.GetSystemDirectoryServer(UInt32.MaxValue).GetPrimarySqlServer().SqlServer.GetConnectionString(db, true);
            SqlConnectionStringBuilder systemcs = new SqlConnectionStringBuilder(cs);
            // Only the catalog name is kept from the parsed system connection string. The full
            // string is still passed on.
            string systemDbName = systemcs.InitialCatalog;
            SqlConnectionStringBuilder newResultDbCs = new SqlConnectionStringBuilder(BaseBusinessClass.CreateProjectDbClient(_interviewerProjectId).ConnectionString);
            // Clearing the catalog leaves a connection string that reaches the project's server
            // without selecting a database.
            newResultDbCs.InitialCatalog = "";
            
            int projectId = _interviewerProjectId;
            string scriptsFolder = System.IO.Path.Combine(_applicationFolder, "TorriraProjectDatabaseScripts");
            // With a trailing backslash the folder name is appended directly, e.g. C:\app\ gives
            // C:\app\TorriraProjectDatabaseScripts.
            if (_applicationFolder.EndsWith("\\"))
            {
                 scriptsFolder = _applicationFolder + "TorriraProjectDatabaseScripts";
            }
            string sqlprojectdbVersion;
            new CCDatabaseUpdater().CreateNewProjectDatabase(systemDbName, cs, newResultDbCs.ConnectionString, projectId, _contextId, scriptsFolder,out sqlprojectdbVersion);
        }
    }
}
