/*
 * Runs a stored procedure on the system database that returns agent sessions for one context, and
 * hands back only the first table of its result.
 */
using System;
using System.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{

    [Serializable()]
    public class AgentSessions : BaseBusinessClass
    {
        public static DataTable GetAgentSessions(int contextId, int userTimeZone, int? offset, int? limit, string sort, string filterAndSearch, string search)
        {
            using (var dbClient = CreateSystemDbClient())
            {
                // Null paging, sort and filter values go as DBNull. The search text gets wildcards
                // on both sides: "x" becomes "%x%", and null becomes "%%".
                return dbClient.ExecuteStoredProc("Vx_sp_GetAgentSessionsForContext",
                    new VxDbParameter("@contextId", contextId),
                    new VxDbParameter("@userTimeZone", userTimeZone),
                    new VxDbParameter("@offset", offset ?? (object)DBNull.Value),
                    new VxDbParameter("@limit", limit ?? (object)DBNull.Value),
                    new VxDbParameter("@sort", sort ?? (object)DBNull.Value),
                    new VxDbParameter("@filterAndSearch", filterAndSearch ?? (object)DBNull.Value),
                    new VxDbParameter("@SearchText", "%" + search + "%")).Tables[0];
            }
        }
    }
}
