/*
 * Reads quota data for CAPI work: the global quotas per stratum from one project database, and,
 * for an agent, the projects reachable through the system database along with that agent's quota
 * rows in each of those projects. GetQuotaByProjectsForAgentID first calls
 * GetCAPIProjectsByAgentID. It then uses the returned k_id values to build one batch that switches
 * into each project database in turn, and appends the merged result to the project DataSet. Each
 * call creates its own database client through the base class, and no state is kept between calls.
 */
using System;
using System.Data;
using Torrira.Common;
using Torrira.Common.DataAccessLayer;
using Torrira.Resources.ResourceManager;

namespace Torrira.Data
{
    #region Quota
    /// <summary>
    /// Summary description for CAPILaptopQuota.
    /// </summary>
    [System.Serializable()]
    public class CAPILaptopQuota : BaseBusinessClass
    {
        /// <summary>
        /// Holds no fields; every method of the class is static.
        /// </summary>
        public CAPILaptopQuota() { }

        /// <summary>
        /// Get Global Quotas With Quota Assigned By Stratum
        /// </summary>
        /// <param name="_projectID"></param>
        /// <returns></returns>
        public static DataSet GetGlobalQuotasWithQuotaAssignedByStratum(int _projectID)
        {
            DataSet dstQuota = new DataSet();

            VxDbClient dbClient = null;
            dbClient = CreateProjectDbClient(_projectID);

            // Assigned is a correlated sum of QuotasAgent.Quota for the row's stratum; a stratum
            // with no agent rows gives NULL, since SUM over no rows is NULL in SQL Server, and
            // quota rows with stratum 0 are left out.
            string query = "select QtLabel, QtCriterion, QtQuota, Assigned = (select sum(Quota) from QuotasAgent where Stratum = QtStratum) ";
            query += " from Quota where QtStratum <> 0 ";
            dstQuota = dbClient.ExecuteQuery(query);

            return dstQuota;
        }

        /// <summary>
        /// Get CAPIProjects By AgentID
        /// </summary>
        /// <param name="_agentID"></param>
        /// <returns></returns>
        public static DataSet GetCAPIProjectsByAgentID(int _agentID)
        {
            VxDbClient dbClient = CreateSystemDbClient();

            string query = "";
            // The first statement fills a session temp table with objects that have a page of kind
            // 1002 named InterviewerProjectId, limited to parents of objects aliased to the agent
            // or to the agent's parent; StaticValue keeps that page's value.
            query += "select distinct a.Name, a.k_Id, b.StaticValue into #TmpProjectsCAPITable ";
            query += "  from tblObjects a, tblPages b ";
            query += " where a.k_Id = b.k_Id ";
            query += " and b.Kind in (1002) ";
            query += " and b.Name = 'InterviewerProjectId' ";
            query += " and a.k_id in ( select distinct ParentID from tblObjects where k_id in (select k_id from tblAlias where alias_id in (@AgentID, (select parentID from tblobjects where k_id = @AgentID)))); ";

            query += " select Name, k_id ";
            query += "  from #TmpProjectsCAPITable ";

            // UNION returns those objects plus the objects whose k_id appears as a StaticValue,
            // dropping duplicate Name/k_id pairs; SELECT INTO yields no result set, so this union
            // arrives as Tables[0].
            query += " union ";

            query += " select a.Name, a.k_Id ";
            query += "   from tblObjects a, tblPages b  ";
            query += " where a.k_Id = b.k_Id  ";
            query += "   and b.Kind in (1002, 10008) ";
            query += "   and a.k_id in (select StaticValue ";
            query += "                    from #TmpProjectsCAPITable) ";

            VxDbParameter[] prmt = new VxDbParameter[1];
            prmt[0] = new VxDbParameter(VxDbType.Number, "@AgentID", _agentID);

            DataSet dsProjects = dbClient.ExecuteQuery(query, prmt);
            // Callers and GetQuotaByProjectsForAgentID rely on this table being first, with Name
            // and k_id columns.
            dsProjects.Tables[0].TableName = "CAPIProjects";

            return dsProjects;
        }

        /// <summary>
        ///  Get Quota By Projects For AgentID
        /// </summary>
        /// <param name="_agentID"></param>
        /// <returns></returns>
        public static DataSet GetQuotaByProjectsForAgentID(int _agentID)
        {
            DataSet dsProjects = GetCAPIProjectsByAgentID(_agentID);

            // With no projects, the DataSet comes back holding only the CAPIProjects table and no
            // Quota table.
            if (dsProjects.Tables[0].Rows.Count > 0)
            {
                VxDbClient dbClient = null;
                string query = "";
                foreach (DataRow drProjects in dsProjects.Tables[0].Rows)
                {
                    int projectID = (int)drProjects["k_id"];
                    string projectName = drProjects["Name"].ToString();
                    // A client is created per row, but only the one from the last row is kept and
                    // runs the whole batch; each 'use' statement switches the database inside that
                    // batch.
                    dbClient = CreateProjectDbClient(projectID);
                    // Example: projects 12 and 40 give two 'use ...; select ...' pairs, so the
                    // batch returns two result tables, each row tagged with its project's name in
                    // ProjectName.
                    query += "use Torrira_Project_" + projectID.ToString() + "; ";
                    query += " select '" + projectName.Replace("'", "''") + "' as ProjectName, * ";
                    query += "  from Quota A, ";
                    query += "       QuotasAgent B ";
                    query += " where A.QtStratum = B.Stratum ";
                    query += "   and B.AgentID = @AgentID; ";
                }
                VxDbParameter[] prmt = new VxDbParameter[1];
                prmt[0] = new VxDbParameter(VxDbType.Number, "@AgentID", _agentID);

                DataSet dsQuota = dbClient.ExecuteQuery(query, prmt);

                DataTable dtQuota;
                dtQuota = dsQuota.Tables[0];
                // Every later result table is merged into the first, so all projects' rows end in
                // one table; Merge adds any columns the first table lacks.
                for (int i = 1; i < dsQuota.Tables.Count; i++)
                    dtQuota.Merge(dsQuota.Tables[i]);
                dtQuota.TableName = "Quota";
                // The tables are removed from dsQuota because a DataTable can belong to only one
                // DataSet; adding it to dsProjects while still attached would throw.
                dsQuota.Tables.Clear();
                dsProjects.Tables.Add(dtQuota);
            }
            return dsProjects;
        }
    }
    #endregion
}
