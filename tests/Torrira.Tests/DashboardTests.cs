/*
 * Checks the SQL that DashboardQueryBuilder builds for one custom dashboard column: a temporary
 * table keyed on the id column, the statements that fill the column, and the final select and
 * drop.
 */
using System.Collections.Generic;
using Torrira.Business.Dashboard;
using Xunit;

namespace Torrira.Tests
{
    public class DashboardTests
    {
        private static string Sql(string _column)
        {
            // The column text passes through GetSqlParametersFromVariables first; table, key
            // column and the "0=1" condition are fixed, since only the text of the SQL is
            // compared.
            return new DashboardQueryBuilder().GetSqlStatement(new List<string> { DashboardQueryBuilder.GetSqlParametersFromVariables(_column) }, "dbo.[AgentSession]", "[sessionId]", "0=1");
        }

        [Fact]
        public void BuildsTheSqlOfCustomColumns()
        {
            string sql = Sql("CONNECTIONTIME / 60 AS Minutes");
            Assert.StartsWith("CREATE TABLE #DashboardTempTable ( [sessionId] int NOT NULL,  [MINUTES] float NULL );", sql);
            // CONNECTIONTIME becomes the seconds from LOGINDATETIME to now, 1.00 * forces a
            // decimal division, and NULLIF turns a zero divisor into NULL instead of an error.
            Assert.Contains("SELECT DISTINCT dbo.[AgentSession].[sessionId],  1.00 *  DATEDIFF (  S  ,  DBO.[AGENTSESSION].[LOGINDATETIME]  ,  GETUTCDATE ()  )  / NULLIF(  60  , 0 )  AS   MINUTES    FROM dbo.[AgentSession]  WHERE 0=1 ;", sql);
            Assert.EndsWith("SELECT * FROM #DashboardTempTable ;\nDROP TABLE #DashboardTempTable;\n", sql);

            // Aggregates need the connection-times table joined and a cursor over the sessions:
            // SUM goes into @value_0, COUNT into @value_1, and their quotient into @value_2, which
            // updates the row.
            sql = Sql("SUM ( TALKTIME ) / COUNT ( USERID ) AS RATE");
            Assert.Contains("LEFT JOIN dbo.[AgentSessionConnectionTimes] ON ( dbo.[AgentSession].[sessionId] = dbo.[AgentSessionConnectionTimes].[sessionId] )", sql);
            Assert.Contains("DECLARE TORRIRA_CURSOR_0 Cursor FOR \n SELECT distinct [sessionId] From dbo.[AgentSession] WHERE 0=1", sql);
            Assert.Contains("SET @value_2 = @value_0 / @value_1;\nUPDATE #DashboardTempTable SET [RATE] = @value_2 WHERE [sessionId] = @sessionId0;", sql);

            // An incomplete expression gives null rather than partial SQL.
            Assert.Null(Sql("( 1 +"));
        }
    }
}
