/*
 * Builds the agent objects for one deployment module. It reads the module's agent rows from
 * Agents.GetAgentsList, parses each row's ID column as an integer, and creates a CamiAgent for it.
 * All agents returned share the single database client created for the module's project container.
 */
using System; 
using System.Collections.Generic;

using DirectoryServer;
using DirectoryServer.ProjectManagement;

using Torrira.Common.DataAccessLayer;

namespace Torrira.Data.Agent
{
    [Serializable]
    public class CamiAgents: BaseBusinessClass
    {
        public static List<CamiAgent> ProjectAgents(ProjectDeploymentCAMI _module)
        {

            VxDbClient client = BaseBusinessClass.CreateProjectDbClient(_module.ProjectContainer.ID);
            System.Data.DataTable dt = Agents.GetAgentsList(_module.ID);
            List<CamiAgent> agents = new List<CamiAgent>();
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                agents.Add(new CamiAgent(client, _module, Int32.Parse(dr["ID"].ToString())));
            }
            return agents;
        }



    }
}
