/*
 * Reads, writes and deletes a module's appearance property rows in a project's database through
 * stored procedures. Each method creates its own client for the given project, runs its procedure
 * calls inside a try, and on any failure rolls back and rethrows before disposing the client in
 * the finally block. The two Update overloads both write one row per property: one takes
 * name/value pairs from a settings object and stamps the caller's user id, the other takes rows
 * from a DataSet that carry their own modifier. No state is kept between calls.
 */
using System;
using System.Collections;
using System.Data;

using Torrira.Common.DataAccessLayer;

using DirectoryServer;
using DirectoryServer.ProjectManagement;

namespace Torrira.Data.AppearanceScheme
{

    public class AppearanceManager : BaseBusinessClass
    {
        public DataSet Read(int _moduleId, int _projectId)
        {
            // The client is scoped to this project id, so every call talks to that project's
            // database only.
            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(_projectId);
            try
            {
                return client.ExecuteStoredProc("VX_sp_GetAppearance",
                                                new VxDbParameter(VxDbType.Integer, "@ModuleId", _moduleId));
            }
            catch
            {
                // The bare throw keeps the original exception and stack trace after the rollback.
                client.RollBackTransaction();
                throw;
            }
            finally
            {
                client.Dispose();
            }
        }

        public void Update(AppearanceSettings _appearanceSettings, int _moduleId, int _projectId, int _userId)
        {
            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(_projectId);

            DirectoryServer.DirectoryServerClient dirClient;
            dirClient = Torrira.Service.DirectoryServerService.Instance.
                        GetSystemDirectoryServer(uint.MaxValue);
            // The int ids are cast to uint, so a negative id wraps: -1 becomes 4294967295.
            dirClient.GetItem((uint)_moduleId);
            string userName = dirClient.GetUser((uint)_userId).Name;            

            try
            {
                // The cast throws InvalidCastException unless Settings is a SortedList, and since
                // that happens inside the try, the rollback still runs; entries come in key order,
                // so properties are written sorted by name, and an empty list makes no calls.
                foreach (DictionaryEntry entry in (SortedList)_appearanceSettings.Settings)
                {
                    // The timestamp is taken per entry, so rows written in one call can differ
                    // slightly.
                    client.ExecuteStoredProc("VX_sp_UpdateAppearance",
                                             new VxDbParameter(VxDbType.Integer, "@ModuleId", _moduleId),
                                             new VxDbParameter(VxDbType.Integer, "@PropertyName", entry.Key.ToString()),
                                             new VxDbParameter(VxDbType.Integer, "@PropertyValue", entry.Value.ToString()),
                                             new VxDbParameter(VxDbType.Integer, "@modifiedBy", _userId),
                                             new VxDbParameter(VxDbType.Integer, "@modified", DateTime.Now.ToUniversalTime())
                        );
                }
            }
            catch
            {
                client.RollBackTransaction();
                throw;
            }
            finally
            {
                client.Dispose();
            }
        }

        public void Update(DataSet _appearanceSet, int _moduleId, int _projectId)
        {
            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(_projectId);

            // Only the first table is read, and its rows must have PropertyName, PropertyValue and
            // modifiedBy columns.
            DataTable dt = _appearanceSet.Tables[0];
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    client.ExecuteStoredProc("VX_sp_UpdateAppearance",
                                             new VxDbParameter(VxDbType.Integer, "@ModuleId", _moduleId),
                                             new VxDbParameter(VxDbType.Integer, "@PropertyName", row["PropertyName"].ToString()),
                                             new VxDbParameter(VxDbType.Integer, "@PropertyValue", row["PropertyValue"].ToString()),
                                             new VxDbParameter(VxDbType.Integer, "@modifiedBy", row["modifiedBy"].ToString()),
                                             new VxDbParameter(VxDbType.Integer, "@modified", DateTime.Now.ToUniversalTime())
                         );
                }
            }
            catch
            {
                client.RollBackTransaction();
                throw;
            }
            finally
            {
                client.Dispose();
            }
        }

        public void Delete(int _moduleId, int _projectId)
        {
            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(_projectId);
            try
            {
                // The only key passed is the module id.
                client.ExecuteStoredProc("VX_sp_DeleteAppearance",
                                new VxDbParameter(VxDbType.Integer, "@Moduleid", _moduleId));
            }
            catch
            {
                client.RollBackTransaction();
                throw;
            }
            finally
            {
                client.Dispose();
            }
        }
    }
}
