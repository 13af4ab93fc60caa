/*
 * Records and reads a log of synchronization runs in the CAMI_Synchronization table of a project
 * database. Every method opens a client for the database of the module's project container and
 * filters on the module ID. Rows are written one message at a time, tagged with a sync ID and a
 * sync date. The log can then be read back as a list of runs or as the rows of a single run, or
 * cleared for the whole module.
 */
using System;
using System.Data;
using Torrira.Common.DataAccessLayer;
using DirectoryServer.ProjectManagement;
using DirectoryServer;

namespace Torrira.Data.Project.CamiProject
{
    [Serializable]
    public class CamiEntries : BaseBusinessClass
    {
        /// <summary>
        /// Retourne les syncID des le projet CAMI
        /// </summary>
        /// <returns></returns>
        public static DataTable GetCamiSync(ProjectDeploymentCAMI _module)
        {
            // DISTINCT over syncDate and syncId collapses the entries of a run into one row when
            // they share both values, and the newest date comes first. Entries with the same
            // syncId but different syncDate values appear as separate rows.
            return CreateProjectDbClient(_module.ProjectContainer.ID).ExecuteQuery("SELECT DISTINCT syncDate, syncId FROM CAMI_Synchronization WHERE moduleId = @moduleId ORDER BY syncDate DESC", new VxDbParameter[] { new VxDbParameter(VxDbType.String, "@moduleId", (int)_module.ID) }).Tables[0];
        }

        /// <summary>
        /// Supprime les entrées du projet CAMI
        /// </summary>
        public static void ClearEntries(ProjectDeploymentCAMI _module)
        {
            // Removes every run of the module, not just one syncId.
            string sqlCmd = "DELETE FROM CAMI_Synchronization WHERE moduleId = @moduleId";
            CreateProjectDbClient(_module.ProjectContainer.ID).ExecuteNonQuery(sqlCmd, new VxDbParameter[] { new VxDbParameter(VxDbType.String, "@moduleId", (int)_module.ID) });
        }

        /// <summary>
        /// Retourne les entrées pour une synchro
        /// </summary>
        /// <returns></returns>
        public static DataTable GetCamiSyncEntries(ProjectDeploymentCAMI _module, Guid _syncId)
        {
            VxDbClient dbClient = CreateProjectDbClient(_module.ProjectContainer.ID);

            // Both filters apply, so a syncId belonging to another module yields an empty table.
            // There is no ORDER BY, so the database decides the row order.
            string sqlStatement = "SELECT * FROM CAMI_Synchronization WHERE syncId = @syncId AND moduleId = @moduleId";

            VxDbParameter[] pTab = new VxDbParameter[]{
                      new VxDbParameter(VxDbType.String, "@syncId", _syncId),
                      new VxDbParameter(VxDbType.String, "@moduleId", (int)_module.ID)
            };

            return dbClient.ExecuteQuery(sqlStatement, pTab).Tables[0];
        }

        /// <summary>
        /// Inscrit une nouvelle entrée dans la table de résultat de la synchronisation cami
        /// </summary>
        public static void InsertEntry(ProjectDeploymentCAMI _module, string _description, string _systemMessage, int entrieOwnerId, DateTime _syncDate, Guid _syncId)
        {
            // entryDate is stamped with the local time at insertion, while syncDate comes from the
            // caller so that all entries of one run can share it.
            string sqlStatement = "INSERT INTO CAMI_Synchronization (syncId, description, systemMessage, entryDate, syncDate, syncOwnerId, moduleId) VALUES (@syncId, @description, @systemMessage, @entryDate, @syncDate, @syncOwnerId, @moduleId)";

            VxDbParameter[] pTab = new VxDbParameter[]{
                      new VxDbParameter(VxDbType.String, "@syncId", _syncId),
                      new VxDbParameter(VxDbType.String, "@description", _description),
                      new VxDbParameter(VxDbType.String, "@systemMessage", _systemMessage),
                      new VxDbParameter(VxDbType.String, "@entryDate", DateTime.Now),
                      new VxDbParameter(VxDbType.String, "@syncDate", _syncDate),
                      new VxDbParameter(VxDbType.String, "@syncOwnerId", entrieOwnerId),
                      new VxDbParameter(VxDbType.String, "@moduleId", (int)_module.ID)
            };

            CreateProjectDbClient(_module.ProjectContainer.ID).ExecuteNonQuery(sqlStatement, pTab);
        }
    }
}
