/*
 * Turns a list of dashboard expression strings into one T-SQL batch that returns one row per join
 * key. GetSqlStatement parses each string with SqlLogicalEval. GenerateNodeSQLStatement renders
 * plain trees as columns of a SELECT DISTINCT over the join table, LEFT JOINed to tables inferred
 * from column names. Trees holding Where, Sum, Count or Total nodes become cursor loops that
 * compute @value_n variables per key and UPDATE a temporary table. globalQuery wraps both: create
 * the table, fill it from the SELECT, run the loops, return its rows and drop it. Two static
 * helpers rewrite between short variable names and qualified column expressions, and failures are
 * logged and yield an empty statement.
 */
using System;
using System.Collections.Generic;
using Torrira.Business.LogicalExpression;
using Torrira.Business.LogicalExpression.Sql;
using Torrira.Common.Logging;

namespace Torrira.Business.Dashboard
{
    /// <summary>
    /// The only instance state is three SQL templates that are read and never assigned. Each build
    /// call works on fresh local strings, so one instance can serve repeated calls.
    /// </summary>
    [Serializable]
    public class DashboardQueryBuilder
    {
        /// <summary>
        /// The leading '#' makes this a SQL Server local temporary table. The same name is used by
        /// the CREATE, INSERT, final SELECT and DROP in globalQuery and by every cursor UPDATE, so
        /// all of them must refer to this one value.
        /// </summary>
        private string tempTableName = "#DashboardTempTable";
        private string cursorStatment = "DECLARE TORRIRA_CURSOR_{0} Cursor FOR \n SELECT distinct [{1}] From {2} WHERE {3} \nOPEN TORRIRA_CURSOR_{0} \nDECLARE @{1}{0} int;\nFETCH NEXT FROM TORRIRA_CURSOR_{0} INTO @{1}{0} \nWHILE (@@FETCH_STATUS <> -1) BEGIN IF (@@FETCH_STATUS <> -2) \n{4}FETCH NEXT FROM TORRIRA_CURSOR_{0} INTO @{1}{0} END; \nCLOSE TORRIRA_CURSOR_{0}; \nDEALLOCATE TORRIRA_CURSOR_{0} ";
        /// <summary>
        /// {0} is the temp table, {1} its column definitions, {2} the INSERT column list, {3} the
        /// SELECT that feeds the INSERT and {4} the cursor loops. The order matters: rows must
        /// exist before the cursor UPDATEs run, and the final SELECT must come before the DROP.
        /// </summary>
        private string globalQuery = "CREATE TABLE {0} ( {1} );\nINSERT INTO {0} ( {2} )\n {3}\n{4};\n SELECT * FROM {0} ;\nDROP TABLE {0};\n";

        /// <summary>
        /// Passes false, so the join table itself is skipped and every other table becomes a LEFT
        /// JOIN appended to whatever _partialQuery already holds.
        /// </summary>
        public void JoinSQLTables(List<string> _fromTables, string _joinTable, string _joinParam, ref string _partialQuery)
        {
            JoinSQLTables(_fromTables, _joinTable, _joinParam, ref _partialQuery, false);
        }

        /// <summary>
        /// Appends to _partialQuery; nothing is returned. With _setFromTable true, the first table
        /// becomes FROM when _partialQuery starts empty, and each later table is LEFT JOINed on
        /// equal _joinParam values. With tables [dbo.[AgentSession],
        /// dbo.[AgentSessionConnectionTimes]] and [sessionId], the result is " FROM
        /// dbo.[AgentSession]  LEFT JOIN dbo.[AgentSessionConnectionTimes] ON (
        /// dbo.[AgentSession].[sessionId] = dbo.[AgentSessionConnectionTimes].[sessionId] ) ". If
        /// _partialQuery is already non-empty, even the first table is joined.
        /// </summary>
        public void JoinSQLTables(List<string> _fromTables, string _joinTable, string _joinParam, ref string _partialQuery, bool _setFromTable)
        {
            foreach (string tableName in _fromTables)
            {
                if (_setFromTable)
                {
                    // Build the First From Clause
                    if (string.IsNullOrEmpty(_partialQuery))
                    {
                        _partialQuery += string.Format(" FROM {0} ", tableName);
                    }
                    else
                    {
                        _partialQuery += string.Format(" LEFT JOIN {0} ON ( {1}.{2} = {0}.{2} ) ", tableName, _joinTable, _joinParam);
                    }
                }
                else
                {
                    // build a Join table and its onw conditions
                    if (string.Compare(tableName.Trim().Replace("[", "").Replace("]", ""), _joinTable.Trim().Replace("[", "").Replace("]", ""), true) != 0)
                    {
                        _partialQuery += string.Format(" LEFT JOIN {0} ON ( {1}.{2} = {0}.{2} ) ", tableName, _joinTable, _joinParam);
                    }
                }
            }
        }

        #region Class Static Methods

        /// <summary>
        /// Rewrites qualified column expressions inside a filter or parameter string into short
        /// upper-case names. The input is upper-cased first, then each expression is replaced in
        /// two passes: once followed by a space, then once preceded by a space. A string that is
        /// exactly one expression is handled by the exact comparisons below. For example,
        /// "dbo.[AgentSession].[userId] = 5" becomes "DBO.[AGENTSESSION].[USERID] = 5" and then
        /// "USERID = 5". The whole result is upper case.
        /// </summary>
        public static string GetVariablesFromSqlParameters(string _sqlParameters)
        {
            // Null and empty input both return an empty string, never null.
            if (string.IsNullOrEmpty(_sqlParameters)) return string.Empty;
            // string.Replace is case-sensitive here, which is why every search pattern below is
            // upper-cased to match this upper-cased copy.
            string parameters = _sqlParameters.ToUpper().Trim();
            parameters = parameters.Replace("dbo.[AgentSession].[loginDate] ".ToUpper(), "LOGINDATE ");
            parameters = parameters.Replace("dbo.[AgentSession].[userId] ".ToUpper(), "USERID ");
            parameters = parameters.Replace("dbo.[AgentSession].[serverId] ".ToUpper(), "SERVERID ");
            // The pattern must match the input spacing exactly, including the two spaces before
            // GETUTCDATE; DATEDIFF text spaced any other way is left unchanged.
            parameters = parameters.Replace("DATEDIFF ( s , dbo.[AgentSession].[loginDateTime] ,  GETUTCDATE ( ) ) ".ToUpper(), "CONNECTIONTIME ");
            parameters = parameters.Replace("dbo.GetObjectName ( dbo.[AgentSession].[userId] ) ".ToUpper(), "AGENTNAME ");

            // The leading-space pass catches expressions at the end of the string or followed by
            // something other than a space, e.g. "X > dbo.[AgentSession].[userId]" becomes "X >
            // USERID".
            parameters = parameters.Replace(" dbo.[AgentSession].[loginDate]".ToUpper(), " LOGINDATE");
            parameters = parameters.Replace(" dbo.[AgentSession].[userId]".ToUpper(), " USERID");
            parameters = parameters.Replace(" dbo.[AgentSession].[serverId]".ToUpper(), " SERVERID");
            parameters = parameters.Replace(" DATEDIFF ( s , dbo.[AgentSession].[loginDateTime] ,  GETUTCDATE ( ) )".ToUpper(), " CONNECTIONTIME");
            parameters = parameters.Replace(" dbo.GetObjectName ( dbo.[AgentSession].[userId] ) ".ToUpper(), " AGENTNAME");

            // Exact As Varaible
            if (string.Compare(parameters, "dbo.[AgentSession].[loginDate]", true) == 0)
            {
                parameters = "LOGINDATE";
            }
            else if (string.Compare(parameters, "dbo.[AgentSession].[userId]", true) == 0)
            {
                parameters = "USERID";
            }
            else if (string.Compare(parameters, "dbo.[AgentSession].[serverId]", true) == 0)
            {
                parameters = "SERVERID";
            }
            else if (string.Compare(parameters, "DATEDIFF ( s , dbo.[AgentSession].[loginDateTime] ,  GETUTCDATE ( ) )", true) == 0)
            {
                parameters = "CONNECTIONTIME";
            }
            else if (string.Compare(parameters, "dbo.GetObjectName ( dbo.[AgentSession].[userId] )", true) == 0 || string.Compare(parameters, "dbo.GetObjectName ( USERID )", true) == 0)
            {
                parameters = "AGENTNAME";
            }

            // The connection-time columns get the same two-pass treatment after the session
            // columns, so both groups can be rewritten in one string.
            parameters = parameters.Replace("dbo.[AgentSessionConnectionTimes].[talkTime] ".ToUpper(), "TALKTIME ");
            parameters = parameters.Replace("dbo.[AgentSessionConnectionTimes].[pauseTime] ".ToUpper(), "PAUSETIME ");
            parameters = parameters.Replace("dbo.[AgentSessionConnectionTimes].[reviewTime] ".ToUpper(), "REVIEWTIME ");
            parameters = parameters.Replace("dbo.[AgentSessionConnectionTimes].[waitingTime] ".ToUpper(), "WAITINGTIME ");

            parameters = parameters.Replace(" dbo.[AgentSessionConnectionTimes].[talkTime]".ToUpper(), " TALKTIME");
            parameters = parameters.Replace(" dbo.[AgentSessionConnectionTimes].[pauseTime]".ToUpper(), " PAUSETIME");
            parameters = parameters.Replace(" dbo.[AgentSessionConnectionTimes].[reviewTime]".ToUpper(), " REVIEWTIME");
            parameters = parameters.Replace(" dbo.[AgentSessionConnectionTimes].[waitingTime]".ToUpper(), " WAITINGTIME");

            if (string.Compare(parameters, "dbo.[AgentSessionConnectionTimes].[talkTime]", true) == 0)
            {
                parameters = "TALKTIME";
            }
            else if (string.Compare(parameters, "dbo.[AgentSessionConnectionTimes].[pauseTime]", true) == 0)
            {
                parameters = "PAUSETIME";
            }
            else if (string.Compare(parameters, "dbo.[AgentSessionConnectionTimes].[reviewTime]", true) == 0)
            {
                parameters = "REVIEWTIME";
            }
            if (string.Compare(parameters, "dbo.[AgentSessionConnectionTimes].[waitingTime]", true) == 0)
            {
                parameters = "WAITINGTIME";
            }
            // The result is upper case even when no rewrite applied, e.g. "abc" comes back as
            // "ABC".
            return parameters;
        }

        /// <summary>
        /// Rewrites short names back into qualified column expressions, the inverse of the method
        /// above. The input is upper-cased, and every inserted expression is upper-cased too, so
        /// "userId &gt; 3" becomes "DBO.[AGENTSESSION].[USERID] &gt; 3". Names are replaced when
        /// followed by a space, when preceded by a space, or when they make up the whole string.
        /// </summary>
        public static string GetSqlParametersFromVariables(string _variables)
        {
            // Null and empty input both return an empty string, never null.
            if (string.IsNullOrEmpty(_variables)) return string.Empty;

            string parameters = _variables.ToUpper().Trim();
            parameters = parameters.Replace("LOGINDATE ", "dbo.[AgentSession].[loginDate] ".ToUpper());
            parameters = parameters.Replace("USERID ", "dbo.[AgentSession].[userId] ".ToUpper());
            parameters = parameters.Replace("SERVERID ", "dbo.[AgentSession].[serverId] ".ToUpper());
            parameters = parameters.Replace("CONNECTIONTIME ", "DATEDIFF ( s , dbo.[AgentSession].[loginDateTime] ,  GETUTCDATE ( ) ) ".ToUpper());
            parameters = parameters.Replace("AGENTNAME ", "dbo.GetObjectName ( dbo.[AgentSession].[userId] ) ".ToUpper());

            parameters = parameters.Replace(" LOGINDATE", " dbo.[AgentSession].[loginDate]".ToUpper());
            parameters = parameters.Replace(" USERID", " dbo.[AgentSession].[userId]".ToUpper());
            parameters = parameters.Replace(" SERVERID", " dbo.[AgentSession].[serverId]".ToUpper());
            parameters = parameters.Replace(" CONNECTIONTIME", " DATEDIFF ( s , dbo.[AgentSession].[loginDateTime] ,  GETUTCDATE ( ) )".ToUpper());
            parameters = parameters.Replace(" AGENTNAME", " dbo.GetObjectName ( dbo.[AgentSession].[userId] )".ToUpper());

            // Exact As Varaible
            if (string.Compare(parameters, "LOGINDATE", true) == 0)
            {
                parameters = "dbo.[AgentSession].[loginDate]".ToUpper();
            }
            else if (string.Compare(parameters, "USERID", true) == 0)
            {
                parameters = "dbo.[AgentSession].[userId]".ToUpper();
            }
            else if (string.Compare(parameters, "SERVERID", true) == 0)
            {
                parameters = "dbo.[AgentSession].[serverId]".ToUpper();
            }
            else if (string.Compare(parameters, "CONNECTIONTIME", true) == 0)
            {
                parameters = "DATEDIFF ( s , dbo.[AgentSession].[loginDateTime] ,  GETUTCDATE ( ) )".ToUpper();
            }
            else if (string.Compare(parameters, "AGENTNAME", true) == 0)
            {
                parameters = "dbo.GetObjectName ( dbo.[AgentSession].[userId] )".ToUpper();
            }

            // The connection-time names are expanded after the session names; the expressions
            // inserted above contain no text these patterns match.
            parameters = parameters.Replace("TALKTIME ", "dbo.[AgentSessionConnectionTimes].[talkTime] ".ToUpper());
            parameters = parameters.Replace("PAUSETIME ", "dbo.[AgentSessionConnectionTimes].[pauseTime] ".ToUpper());
            parameters = parameters.Replace("REVIEWTIME ", "dbo.[AgentSessionConnectionTimes].[reviewTime] ".ToUpper());
            parameters = parameters.Replace("WAITINGTIME ", "dbo.[AgentSessionConnectionTimes].[waitingTime] ".ToUpper());

            if (string.Compare(parameters, "TALKTIME", true) == 0)
            {
                parameters = "dbo.[AgentSessionConnectionTimes].[talkTime]".ToUpper();
            }
            else if (string.Compare(parameters, "PAUSETIME", true) == 0)
            {
                parameters = "dbo.[AgentSessionConnectionTimes].[pauseTime]".ToUpper();
            }
            else if (string.Compare(parameters, "REVIEWTIME", true) == 0)
            {
                parameters = "dbo.[AgentSessionConnectionTimes].[reviewTime]".ToUpper();
            }
            if (string.Compare(parameters, "WAITINGTIME", true) == 0)
            {
                parameters = "dbo.[AgentSessionConnectionTimes].[waitingTime]".ToUpper();
            }
            return parameters;
        }

        /// <summary>
        /// Chooses which table a node's column lives in; callers add the result to their table
        /// list, which later becomes LEFT JOINs. Only ColumnName nodes are examined. Brackets and
        /// spaces are stripped and the match ignores case, so "[pauseTime]" maps to
        /// dbo.[AgentSessionConnectionTimes]. Any other node type, and any unlisted column name,
        /// falls back to dbo.[AgentSession], so operator nodes also put that table into the list.
        /// </summary>
        private string GetVariableTableName(SqlLogicalNode _node)
        {
            switch (_node.Nodetype)
            {
                case SqlLogicalNode.NodeType.ColumnName:
                    {
                        // An empty column name returns empty, and callers skip empty names instead
                        // of adding a table.
                        if (string.IsNullOrEmpty(_node.NodeName)) return string.Empty;
                        string nodeName = _node.NodeName.Replace("[", "").Replace("]", "").Trim();

                        if (string.Compare(nodeName, "loginDate", true) == 0 || string.Compare(nodeName, "userId", true) == 0 || string.Compare(nodeName, "connectionTime", true) == 0)
                        {
                            return "dbo.[AgentSession]";
                        }
                        else if (string.Compare(nodeName, "talkTime", true) == 0 || string.Compare(nodeName, "", true) == 0 || string.Compare(nodeName, "pauseTime", true) == 0 || string.Compare(nodeName, "reviewTime", true) == 0)
                        {
                            return "dbo.[AgentSessionConnectionTimes]";
                        }
                        else if (string.Compare(nodeName, "total", true) == 0 || string.Compare(nodeName, "resultCode", true) == 0)
                        {
                            return "dbo.[AgentSessionProductivity]";
                        }
                        else if (string.Compare(nodeName, "ProjectName", true) == 0 ||
                                  string.Compare(nodeName, "Status", true) == 0 ||
                                  string.Compare(nodeName, "Cases", true) == 0 ||
                                  string.Compare(nodeName, "Objective", true) == 0 ||
                                  string.Compare(nodeName, "Completed", true) == 0 ||
                                  string.Compare(nodeName, "Remaining", true) == 0 ||
                                  string.Compare(nodeName, "ETBC", true) == 0 ||
                                  string.Compare(nodeName, "FreshSample", true) == 0 ||
                                  string.Compare(nodeName, "CallBack", true) == 0 ||
                                  string.Compare(nodeName, "AvgTime", true) == 0 ||
                                  string.Compare(nodeName, "EstHoursLeft", true) == 0 ||
                                  string.Compare(nodeName, "TotalInterviewer", true) == 0 ||
                                  string.Compare(nodeName, "OnlineInterviewer", true) == 0 ||
                                  string.Compare(nodeName, "WaitingInterviewer", true) == 0 ||
                                  string.Compare(nodeName, "OfflineInterviewer", true) == 0 ||
                                  string.Compare(nodeName, "StartDate", true) == 0 ||
                                  string.Compare(nodeName, "EndDate", true) == 0 ||
                                  string.Compare(nodeName, "LastUpdate", true) == 0)
                        {
                            return "dbo.[DashboardByProject]";
                        }
                    }
                    break;
            }
            return "dbo.[AgentSession]";
        }

        /// <summary>
        /// Gives the temp-table column definition for a bare column name, matched without regard to
        /// case while keeping the caller's spelling in the output. For example, "talkTime" gives
        /// "[talkTime] int NULL", and an unlisted name gives nvarchar(50) NULL. The branches are
        /// tested in order, so "projectId" hits the ProjectId branch and gets int Not NULL even
        /// though it is also listed in the int NULL group.
        /// </summary>
        private string GetVariableDbType(string _nodeName)
        {
            if (string.Compare(_nodeName, "loginDate", true) == 0 || string.Compare(_nodeName, "StartDate", true) == 0 ||
               string.Compare(_nodeName, "EndDate", true) == 0 || string.Compare(_nodeName, "LastUpdate", true) == 0 ||
               string.Compare(_nodeName, "logoutDateTime", true) == 0 || string.Compare(_nodeName, "loginDateTime", true) == 0)
            {
                return string.Format("[{0}] datetime NULL", _nodeName);
            }
            else if (string.Compare(_nodeName, "ProjectName", true) == 0)
            {
                return string.Format("[{0}] nvarchar(50) NULL", _nodeName);
            }
            else if (string.Compare(_nodeName, "resultCode", true) == 0)
            {
                return string.Format("[{0}] nvarchar(2) NULL", _nodeName);
            }
            else if (string.Compare(_nodeName, "ProjectId", true) == 0 || string.Compare(_nodeName, "sessionId", true) == 0)
            {
                return string.Format("[{0}] int Not NULL", _nodeName);
            }
            else if (string.Compare(_nodeName, "Status", true) == 0)
            {
                return string.Format("[{0}] smallint NULL", _nodeName);
            }
            else if (string.Compare(_nodeName, "dirSrvSessionGuid", true) == 0)
            {
                return string.Format("[{0}] uniqueidentifier NULL", _nodeName);
            }
            else if (string.Compare(_nodeName, "Cases", true) == 0 ||
                      string.Compare(_nodeName, "Objective", true) == 0 ||
                      string.Compare(_nodeName, "Completed", true) == 0 ||
                      string.Compare(_nodeName, "Remaining", true) == 0 ||
                      string.Compare(_nodeName, "ETBC", true) == 0 ||
                      string.Compare(_nodeName, "FreshSample", true) == 0 ||
                      string.Compare(_nodeName, "CallBack", true) == 0 ||
                      string.Compare(_nodeName, "EstHoursLeft", true) == 0 ||
                      string.Compare(_nodeName, "FreshSample", true) == 0 ||
                      string.Compare(_nodeName, "TotalInterviewer", true) == 0 ||
                      string.Compare(_nodeName, "OnlineInterviewer", true) == 0 ||
                      string.Compare(_nodeName, "WaitingInterviewer", true) == 0 ||
                      string.Compare(_nodeName, "OfflineInterviewer", true) == 0 ||
                      string.Compare(_nodeName, "total", true) == 0 ||
                      string.Compare(_nodeName, "talkTime", true) == 0 ||
                      string.Compare(_nodeName, "waitingTime", true) == 0 ||
                      string.Compare(_nodeName, "pauseTime", true) == 0 ||
                      string.Compare(_nodeName, "reviewTime", true) == 0 ||
                      string.Compare(_nodeName, "connectionTime", true) == 0 ||
                      string.Compare(_nodeName, "serverId", true) == 0 ||
                      string.Compare(_nodeName, "projectId", true) == 0 ||
                      string.Compare(_nodeName, "userId", true) == 0)

            {
                return string.Format("[{0}] int NULL", _nodeName);
            }
            else if (string.Compare(_nodeName, "AvgTime", true) == 0)
            {
                return string.Format("[{0}] decimal(18, 0) NULL", _nodeName);
            }
            else if (string.Compare(_nodeName, "testMode", true) == 0)
            {
                return string.Format("[{0}] bit NULL", _nodeName);
            }
            return string.Format("[{0}] nvarchar(50) NULL", _nodeName);
        }

        #endregion Class Static Methods

        /// <summary>
        /// Returns null when no parameter parsed into a node, and an empty string when generation
        /// fails because GenerateNodeSQLStatement clears it; otherwise it returns the whole batch.
        /// _parameters must not be null, because the foreach in GenerateParameterNodes would throw
        /// outside any catch.
        /// </summary>
        public string GetSqlStatement(List<string> _parameters, string _joinTable, string _joinParam, string _whereCondition)
        {
            List<EvalLogicalNode> nodeList = null;
            GenerateParameterNodes(_parameters, out nodeList);
            if (nodeList != null && nodeList.Count > 0)
            {
                string var = string.Empty;
                GenerateNodeSQLStatement(nodeList, ref var, _joinTable, _joinParam, _parameters, _whereCondition);
                return var;
            }
            return null;
        }

        /// <summary>
        /// Parses each string with one shared SqlLogicalEval and keeps RootNode after each
        /// successful parse. Strings that fail to parse, or that leave no root, are dropped without
        /// notice, so the list can be shorter than _parameters and positions need not line up.
        /// </summary>
        public void GenerateParameterNodes(List<string> _parameters, out List<EvalLogicalNode> _nodeList)
        {
            _nodeList = new List<EvalLogicalNode>();
            SqlLogicalEval logicalEval = new SqlLogicalEval();
            foreach (string parameter in _parameters)
            {
                if (logicalEval.ParseExpression(parameter))
                {
                    if (logicalEval.RootNode != null)
                    {
                        _nodeList.Add(logicalEval.RootNode);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the batch in several accumulators: mainColomns for the outer SELECT list, tables
        /// for its joins, tmpPartOfQuery for root-level conditions, tempTableContent and
        /// templateValue for the temp table's definitions and INSERT list, and cursorPartialQuery
        /// for the per-key loops. Each node is sent down the aggregate path or the plain path. Any
        /// node failure stops the loop, and the method then returns false with _mainSql emptied.
        /// </summary>
        public bool GenerateNodeSQLStatement(List<EvalLogicalNode> _nodeList, ref string _mainSql, string _joinTable, string _joinParam, List<string> _parameters, string _whereCondition)
        {
            bool status = true;
            List<string> tables = new List<string>();
            string nextPartOfQuery = string.Empty;
            string tmpPartOfQuery = string.Empty;
            string mainColomns = string.Empty;
            string fromPartOfQuery = string.Empty;
            string cursorPartialQuery = string.Empty;
            // The temp table always starts with the join column as int NOT NULL, and the INSERT
            // list starts with the same name. Both line up with the first SELECT column added
            // below. For "[sessionId]" these start as "[sessionId] int NOT NULL, " and
            // "sessionId,".
            string tempTableContent = string.Format("[{0}] int NOT NULL, ", _joinParam.Replace("[", "").Replace("]", ""));
            string templateValue = _joinParam.Replace("[", "").Replace("]", "").Trim() + ",";
            // cursorPos numbers the cursor loops. templateVarPos numbers @value_ variables across
            // every aggregate expression, so names stay unique when several loops share one batch.
            int cursorPos = 0;
            int templateVarPos = 0;

            try
            {
                // The join table goes in first so that JoinSQLTables makes it the FROM table and
                // LEFT JOINs the rest onto it.
                tables.Add(_joinTable);
                mainColomns += string.Format("{0}.{1}", _joinTable, _joinParam);

                foreach (EvalLogicalNode node in _nodeList)
                {
                    nextPartOfQuery = string.Empty;

                    // Any Where, Sum, Count or Total node anywhere in the tree sends the whole
                    // expression down the per-key cursor path instead of into the outer SELECT.
                    if (HasNodeSumCountWhereOp((SqlLogicalNode)node))
                    {
                        string tmpWhereStatment = string.Empty;
                        string paramName = string.Empty;
                        string tmpSourceStatment = string.Empty;
                        string query = string.Empty;
                        // This expression's own source list starts with the join table so that its
                        // statements select FROM it and join the rest.
                        List<string> tmpTableSource = new List<string>() { _joinTable };
                        // Fills query with DECLARE/SELECT statements that contain the #SOURCES and
                        // #CONDITIONS placeholders. It also collects filters into
                        // tmpWhereStatment, the tables it touches into tmpTableSource, and, from
                        // an As node, the alias into paramName. The value of the last declared
                        // variable is the expression's result.
                        if (!GetNodeCustomQuery((SqlLogicalNode)node, ref query, ref templateVarPos, ref tmpWhereStatment, ref tmpTableSource, ref paramName))
                        {
                            status = false;
                            break;
                        }
                        // Tables used by the aggregate are also joined into the outer SELECT.
                        foreach (string tableName in tmpTableSource)
                        {
                            if (!string.IsNullOrEmpty(tableName) && !tables.Contains(tableName))
                            {
                                tables.Add(tableName);
                            }
                        }

                        // Without an As alias, the node's own name names the temp-table column.
                        if (string.IsNullOrEmpty(paramName)) paramName = ((SqlLogicalNode)node).NodeName;
                        // The outer SELECT inserts a placeholder 0 for this column. The cursor
                        // UPDATE later overwrites it per key, and the column is declared float to
                        // hold that result.
                        mainColomns += ", 0 ";
                        GenerateTempTableContent(ref tempTableContent, ref templateValue, paramName, string.Format("[{0}] float NULL", paramName.Replace("[", "").Replace("]", "").Trim()));

                        JoinSQLTables(tmpTableSource, _joinTable, _joinParam, ref tmpSourceStatment, true);

                        // The current key's filter is added with AND when a WHERE is already
                        // present, or starts a new WHERE, so each aggregate covers only the key
                        // being fetched.
                        if (tmpWhereStatment.IndexOf("WHERE") != -1)
                        {
                            tmpWhereStatment += " AND";
                        }
                        else
                        {
                            tmpWhereStatment += " WHERE";
                        }

                        // With dbo.[AgentSession], [sessionId] and cursorPos 0 this adds "
                        // dbo.[AgentSession].[sessionId] = @sessionId0 ", which is the variable
                        // that cursorStatment declares for loop 0.
                        tmpWhereStatment += string.Format(" {0}.{1} = @{2}{3} ", _joinTable, _joinParam, _joinParam.Replace("[", "").Replace("]", ""), cursorPos);

                        // Every statement in this expression's query gets the same FROM/JOIN text
                        // and the same filter.
                        query = query.Replace("#SOURCES", tmpSourceStatment).Replace("#CONDITIONS", tmpWhereStatment);
                        // templateVarPos - 1 is the last variable declared, which holds the
                        // outermost node's result because children are emitted before parents. For
                        // SUM(a)/COUNT(b), @value_0 and @value_1 hold the aggregates, @value_2
                        // holds the quotient, and templateVarPos is then 3, so @value_2 is
                        // written.
                        query += string.Format("UPDATE {0} SET [{1}] = @value_{2} WHERE [{3}] = @{3}{4};\n", tempTableName, paramName.Replace("[", "").Replace("]", "").Trim(), templateVarPos - 1, _joinParam.Replace("[", "").Replace("]", "").Trim(), cursorPos);
                        // The cursor receives _whereCondition before the "WHERE " prefix is added
                        // further down, because cursorStatment already supplies its own WHERE
                        // keyword. cursorPos is advanced only after being used.
                        cursorPartialQuery += string.Format(cursorStatment, cursorPos++, _joinParam.Replace("[", "").Replace("]", ""), _joinTable, _whereCondition, query);
                    }
                    else
                    {
                        // BuildNodeSQLStatement writes the expression text into nextPartOfQuery,
                        // adds its tables, and sends a root And, Or or Where node into
                        // tmpPartOfQuery instead. tmpPartOfQuery builds up across nodes and ends
                        // up after the outer WHERE.
                        if (BuildNodeSQLStatement((SqlLogicalNode)node, null, ref nextPartOfQuery, ref tables, ref tmpPartOfQuery))
                        {
                            string paramName = string.Empty;
                            // The alias is found by the first " AS " in the upper-cased text.
                            int index = nextPartOfQuery.ToUpper().IndexOf(" AS ");

                            if (index != -1)
                            {
                                // The alias is everything after " AS ", with brackets removed. For
                                // " dbo.[AgentSession].[userId] AS [Agent] ", paramName is
                                // "Agent".
                                paramName = nextPartOfQuery.Substring(index + 4, nextPartOfQuery.Length - index - 4).Trim().Replace("[", "").Replace("]", "");

                                // Text that begins with AS has nothing to select, so a placeholder
                                // 0 fills the column.
                                if (nextPartOfQuery.Trim().ToUpper().StartsWith("AS"))
                                {
                                    mainColomns += ", 0 ";
                                }
                                else
                                {
                                    // Query contains AS
                                    mainColomns += string.Format(", {0} ", nextPartOfQuery, paramName);
                                }
                            }
                            else
                            {
                                // Without an alias, the node name minus brackets becomes both the
                                // column alias and the temp-table column name, so the SELECT and
                                // INSERT lists stay aligned.
                                paramName = ((SqlLogicalNode)node).NodeName.Replace("[", "").Replace("]", "");
                                mainColomns += string.Format(", {0} AS {1} ", nextPartOfQuery, paramName);
                            }
                            // A division is rendered with 1.00 * and so is not an integer, which
                            // is why those columns are typed float. Other columns are typed by
                            // name through GetVariableDbType.
                            GenerateTempTableContent(ref tempTableContent, ref templateValue, paramName, HasDivisionOp((SqlLogicalNode)node) ? string.Format("[{0}] float NULL", paramName.Replace("[", "").Replace("]", "").Trim()) : null);
                        }
                        else
                        {
                            status = false;
                            break;
                        }
                    }
                }

                if (status)
                {
                    // Each accumulator can end in a comma followed by spaces. The last comma is
                    // cut so the column list, the definition list and the INSERT list are valid
                    // SQL.
                    if (mainColomns.TrimEnd().EndsWith(","))
                    {
                        mainColomns = mainColomns.TrimEnd().Substring(0, mainColomns.TrimEnd().Length - 1);
                    }

                    if (tempTableContent.TrimEnd().EndsWith(","))
                    {
                        // For example, "[sessionId] int NOT NULL,  [talkTime] int NULL, " becomes
                        // "[sessionId] int NOT NULL,  [talkTime] int NULL".
                        tempTableContent = tempTableContent.TrimEnd().Substring(0, tempTableContent.TrimEnd().Length - 1);
                    }

                    if (templateValue.TrimEnd().EndsWith(","))
                    {
                        templateValue = templateValue.TrimEnd().Substring(0, templateValue.TrimEnd().Length - 1);
                    }
                    // One FROM clause covers every table gathered from plain and aggregate
                    // expressions alike, all LEFT JOINed to the join table on _joinParam.
                    JoinSQLTables(tables, _joinTable, _joinParam, ref fromPartOfQuery, true);

                    if (!string.IsNullOrEmpty(_whereCondition))
                    {
                        // The prefix goes only into the outer SELECT; the cursor loops built
                        // earlier took the bare condition.
                        _whereCondition = string.Format("WHERE {0}", _whereCondition);
                    }

                    // The SELECT is appended to whatever the caller passed in _mainSql, so any
                    // such text ends up before it inside the INSERT slot.
                    _mainSql += string.Format("SELECT DISTINCT {0} {1} {2} {3};\n", mainColomns, fromPartOfQuery, _whereCondition, tmpPartOfQuery);
                    // The finished batch reads: CREATE TABLE #DashboardTempTable (...), INSERT
                    // INTO it (...) from the SELECT, the cursor loops, SELECT * from it, then DROP
                    // TABLE.
                    _mainSql = string.Format(this.globalQuery, tempTableName, tempTableContent, templateValue, _mainSql, cursorPartialQuery);
                }
            }
            catch (Exception exc)
            {
                // Any exception is logged and becomes a false status, which the check below turns
                // into an empty _mainSql.
                VxLogger.Instance.LogError("Exception in DashboardQueryBuilder method: GenerateNodeSQLStatement();", exc);
                status = false;
            }

            if (!status)
            {
                _mainSql = string.Empty;
            }
            return status;
        }

        /// <summary>
        /// Returns false for a null node or when GetNodeParameters fails; exceptions are logged and
        /// also give false. _params, _tables and _conditions are appended to through the call.
        /// </summary>
        private bool BuildNodeSQLStatement(SqlLogicalNode _node, SqlLogicalNode _parentNode, ref string _params, ref List<string> _tables, ref string _conditions)
        {
            bool status = true;
            try
            {
                if (_node != null)
                {
                    if (!GetNodeParameters(_node, _parentNode, ref _params, ref _tables, ref _conditions))
                    {
                        status = false;
                    }
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception exc)
            {
                VxLogger.Instance.LogError("Exception in DashboardQueryBuilder method: BuildNodeSQLStatement();", exc);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Only the root node's type decides where the text goes: a root And, Or or Where is
        /// written into _conditions, and anything else into _params. Conditions nested under
        /// another root stay in _params.
        /// </summary>
        private bool GetNodeParameters(SqlLogicalNode _node, SqlLogicalNode _parentNode, ref string _params, ref List<string> _tables, ref string _conditions)
        {
            bool status = true;
            try
            {
                if (_node.Nodetype == SqlLogicalNode.NodeType.AndOp || _node.Nodetype == SqlLogicalNode.NodeType.OrOp || _node.Nodetype == SqlLogicalNode.NodeType.Where)
                {
                    GetNodeValue(_node, ref _conditions, ref _tables);
                }
                else
                {
                    GetNodeValue(_node, ref _params, ref _tables);
                }
            }
            catch (Exception exc)
            {
                VxLogger.Instance.LogError("Exception in DashboardQueryBuilder method: GetNodeParameters();", exc);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Passing null makes the column type come from the name through GetVariableDbType.
        /// </summary>
        private void GenerateTempTableContent(ref string _tempTableContent, ref string _templateValues, string _name)
        {
            GenerateTempTableContent(ref _tempTableContent, ref _templateValues, _name, null);
        }

        /// <summary>
        /// Appends one definition and one INSERT name together, so the two lists always have the
        /// same columns in the same order. For "[talkTime]" with no type, this adds " [talkTime]
        /// int NULL, " and " talkTime, ".
        /// </summary>
        private void GenerateTempTableContent(ref string _tempTableContent, ref string _templateValues, string _name, string _type)
        {
            if (_type == null)
            {
                _tempTableContent += string.Format(" {0}, ", GetVariableDbType(_name.Replace("[", "").Replace("]", "").Trim()));
            }
            else
            {
                _tempTableContent += string.Format(" {0}, ", _type);
            }
            _templateValues += string.Format(" {0}, ", _name.Replace("[", "").Replace("]", "").Trim());
        }

        /// <summary>
        /// Searches the tree depth-first and stops at the first Where, Sum, Count or Total node. A
        /// node with null or empty Children counts as a leaf.
        /// </summary>
        private bool HasNodeSumCountWhereOp(SqlLogicalNode _node)
        {
            bool status = false;

            if (_node.Nodetype == SqlLogicalNode.NodeType.Where || _node.Nodetype == SqlLogicalNode.NodeType.Sum || _node.Nodetype == SqlLogicalNode.NodeType.Count || _node.Nodetype == SqlLogicalNode.NodeType.Total)
            {
                status = true;
            }
            else if (_node.Children != null && _node.Children.Count > 0)
            {
                foreach (SqlLogicalNode childNode in _node.Children)
                {
                    if (HasNodeSumCountWhereOp(childNode))
                    {
                        status = true;
                        break;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Searches the tree depth-first for any Division node and stops at the first hit; null or
        /// empty Children count as a leaf.
        /// </summary>
        private bool HasDivisionOp(SqlLogicalNode _node)
        {
            bool status = false;

            if (_node.Nodetype == SqlLogicalNode.NodeType.Division)
            {
                status = true;
            }
            else if (_node.Children != null && _node.Children.Count > 0)
            {
                foreach (SqlLogicalNode childNode in _node.Children)
                {
                    if (HasDivisionOp(childNode))
                    {
                        status = true;
                        break;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Renders a tree as SQL text by recursion, appending to _query. Each node visited
        /// registers its table through GetVariableTableName, so operator nodes add
        /// dbo.[AgentSession] as well. Each piece is padded with spaces, so the output has extra
        /// spacing, e.g. " SUM (  [talkTime]  ) ".
        /// </summary>
        private void GetNodeValue(SqlLogicalNode _node, ref string _query, ref List<string> _tables)
        {
            string tableName = GetVariableTableName(_node);
            if (!string.IsNullOrEmpty(tableName) && !_tables.Contains(tableName))
            {
                _tables.Add(tableName);
            }

            if (_node.Children != null && _node.Children.Count > 0)
            {
                // Func, Count and Sum render only their first child inside parentheses after the
                // node's value.
                if (_node.Nodetype == SqlLogicalNode.NodeType.Func || _node.Nodetype == SqlLogicalNode.NodeType.Count || _node.Nodetype == SqlLogicalNode.NodeType.Sum)
                {
                    string childValue = string.Empty;
                    if (_node.Children != null || _node.Children.Count > 0)
                    {
                        GetNodeValue((SqlLogicalNode)_node.Children[0], ref childValue, ref _tables);
                    }
                    _query += string.Format(" {0} ( {1} ) ", _node.NodeValue, childValue);
                }
                else if (_node.Nodetype == SqlLogicalNode.NodeType.DateDiff)
                {
                    string childValue = string.Empty;
                    GetNodeValue((SqlLogicalNode)_node.Children[0], ref childValue, ref _tables);
                    childValue = string.Format(" {0} ( {1} ) ", _node.NodeValue, childValue);
                    _query += childValue;
                }
                else if (_node.Nodetype == SqlLogicalNode.NodeType.As ||
                         _node.Nodetype == SqlLogicalNode.NodeType.Condition ||
                         _node.Nodetype == SqlLogicalNode.NodeType.Addition ||
                         _node.Nodetype == SqlLogicalNode.NodeType.AndOp ||
                         _node.Nodetype == SqlLogicalNode.NodeType.Multipication ||
                         _node.Nodetype == SqlLogicalNode.NodeType.OrOp ||
                         _node.Nodetype == SqlLogicalNode.NodeType.Percentage ||
                         _node.Nodetype == SqlLogicalNode.NodeType.Substraction ||
                         _node.Nodetype == SqlLogicalNode.NodeType.Where ||
                         _node.Nodetype == SqlLogicalNode.NodeType.Comma)
                {
                    string childValue = string.Empty;
                    GetNodeValue((SqlLogicalNode)_node.Children[0], ref childValue, ref _tables);
                    childValue += string.Format(" {0} ", _node.NodeValue);
                    GetNodeValue((SqlLogicalNode)_node.Children[1], ref childValue, ref _tables);
                    _query += childValue;
                }
                else if (_node.Nodetype == SqlLogicalNode.NodeType.Division)
                {
                    string childValue = string.Empty;
                    if (((SqlLogicalNode)_node.Children[1]).Nodetype == SqlLogicalNode.NodeType.ColumnName)
                    {
                        if (((SqlLogicalNode)_node.Children[1]).NodeValue.ToString().Trim() == "0")
                        {
                            childValue = " 0 ";
                        }
                        else
                        {
                            GetNodeValue((SqlLogicalNode)_node.Children[0], ref childValue, ref _tables);
                            childValue = string.Format(" 1.00 * {0} {1} NULLIF( ", childValue, _node.NodeValue);
                            GetNodeValue((SqlLogicalNode)_node.Children[1], ref childValue, ref _tables);
                            childValue += " , 0 )";
                        }
                    }
                    else
                    {
                        // When the divisor is not a ColumnName node, the dividend is wrapped in
                        // parentheses and the divisor is appended as is, without NULLIF.
                        GetNodeValue((SqlLogicalNode)_node.Children[0], ref childValue, ref _tables);
                        childValue = string.Format(" 1.00 * ({0}) {1} ", childValue, _node.NodeValue);
                        GetNodeValue((SqlLogicalNode)_node.Children[1], ref childValue, ref _tables);
                    }
                    _query += childValue;
                }
                else if (_node.Nodetype == SqlLogicalNode.NodeType.ColumnName)
                {
                    _query += string.Format(" {0} ", _node.NodeValue);
                }
            }
            else
            {
                if (_node.Nodetype == SqlLogicalNode.NodeType.Func)
                {
                    _query += string.Format(" {0} () ", _node.NodeValue);
                }
                else
                {
                    _query += string.Format(" {0} ", _node.NodeValue);
                }
            }
        }

        private bool GetNodeCustomQuery(SqlLogicalNode _node, ref string _query, ref int _pos, ref string _whereStatment, ref List<string> _tables, ref string _paramName)
        {
            try
            {
                string tableName = GetVariableTableName(_node);
                if (!string.IsNullOrEmpty(tableName) && !_tables.Contains(tableName))
                {
                    _tables.Add(tableName);
                }
                if (_node.Children != null && _node.Children.Count > 0)
                {
                    // Only the second child, the condition, is rendered here, after the node's own
                    // value. That text replaces _whereStatment entirely.
                    if (_node.Nodetype == SqlLogicalNode.NodeType.Where)
                    {
                        string childValue = string.Empty;
                        childValue += string.Format(" {0} ", _node.NodeValue);
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[1], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        _whereStatment = childValue;
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.Count || _node.Nodetype == SqlLogicalNode.NodeType.Sum)
                    {
                        tableName = GetVariableTableName((SqlLogicalNode)_node.Children[0]);
                        if (!string.IsNullOrEmpty(tableName) && !_tables.Contains(tableName))
                        {
                            _tables.Add(tableName);
                        }
                        // With _pos 0, SUM and [talkTime], this emits "DECLARE @value_0 float;
                        // SELECT @value_0 = SUM ( [talkTime] ) #SOURCES #CONDITIONS ;" and _pos
                        // moves to 1.
                        _query += string.Format("DECLARE @value_{0} float; \n SELECT @value_{0} = {1} ( {2} ) #SOURCES #CONDITIONS ;\n", _pos++, _node.NodeValue, ((SqlLogicalNode)_node.Children[0]).NodeValue);
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.Total)
                    {
                        string childValue = string.Empty;
                        if (_node.Children != null || _node.Children.Count > 0)
                        {
                            GetNodeCustomQuery((SqlLogicalNode)_node.Children[0], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        }

                        if (!_tables.Contains("dbo.[AgentSessionProductivity]"))
                        {
                            _tables.Add("dbo.[AgentSessionProductivity]");
                        }

                        int counter = 0;
                        // For child text " A  ,  B " this appends " WHERE (
                        // dbo.[AgentSessionProductivity].[resultCode] = 'A' OR
                        // dbo.[AgentSessionProductivity].[resultCode] = 'B' ) ". The closing
                        // parenthesis is added after the last piece.
                        foreach (string resultCode in childValue.Split(','))
                        {
                            if (counter == 0)
                            {
                                _whereStatment += " WHERE ( ";
                            }
                            else
                            {
                                _whereStatment += " OR ";
                            }
                            _whereStatment += string.Format("{0} = '{1}'", "dbo.[AgentSessionProductivity].[resultCode]", resultCode.Trim().Replace("'", "''"));
                            counter++;

                            if (counter == childValue.Split(',').Length)
                            {
                                _whereStatment += " ) ";
                            }
                        }
                        _query += string.Format("DECLARE @value_{0} float; \n SELECT @value_{0} = SUM ( dbo.[AgentSessionProductivity].[total] ) #SOURCES #CONDITIONS ;\n", _pos++);
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.Func)
                    {
                        string childValue = string.Empty;
                        if (_node.Children != null || _node.Children.Count > 0)
                        {
                            GetNodeCustomQuery((SqlLogicalNode)_node.Children[0], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        }
                        // Brackets are removed from the function name, and the rendered first
                        // child becomes its argument.
                        _query += string.Format("DECLARE @value_{0} float; \n SELECT @value_{0} = {1} ( {2} ) #SOURCES #CONDITIONS ;\n", _pos++, ((string)_node.NodeValue).Replace("[", "").Replace("]", ""), childValue);
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.DateDiff)
                    {
                        string childValue = string.Empty;
                        if (_node.Children != null || _node.Children.Count > 0)
                        {
                            SqlLogicalNode tmpLogicalNode = (SqlLogicalNode)_node.Children[0];
                            // Only a tree shaped Comma(Comma(x, y), z) produces output; any other
                            // shape appends nothing. y is selected into a datetime variable, and
                            // the result is DATEDIFF(x, that variable, z), where z gets "()" when
                            // it is GETUTCDATE. For DATEDIFF(s, loginDateTime, GETUTCDATE) at _pos
                            // 0, @value_0 holds loginDateTime and @value_1 = DATEDIFF( s,
                            // @value_0, GETUTCDATE() ). Two positions are used up.
                            if (tmpLogicalNode.Nodetype == SqlLogicalNode.NodeType.Comma && tmpLogicalNode.Children.Count == 2)
                            {
                                SqlLogicalNode tmpLogicalDateNode = (SqlLogicalNode)tmpLogicalNode.Children[0];
                                if (tmpLogicalDateNode.Nodetype == SqlLogicalNode.NodeType.Comma && tmpLogicalDateNode.Children.Count == 2)
                                {
                                    SqlLogicalNode startTimeNode = (SqlLogicalNode)tmpLogicalDateNode.Children[0];
                                    SqlLogicalNode endTimeNode = (SqlLogicalNode)tmpLogicalDateNode.Children[1];
                                    SqlLogicalNode intervalNode = (SqlLogicalNode)tmpLogicalNode.Children[1];
                                    object otherValue = intervalNode.NodeValue.ToString() == "GETUTCDATE" ? intervalNode.NodeValue.ToString() + "()" : intervalNode.NodeValue;
                                    childValue = string.Format("DECLARE @value_{0} datetime, @value_{1} float; SELECT @value_{0} = {2}  #SOURCES #CONDITIONS ;" + "SELECT @value_{1} = DATEDIFF (  {3}  , @value_{0} ,  {4}  ) #SOURCES #CONDITIONS ;", _pos++, _pos++, endTimeNode.NodeValue, startTimeNode.NodeValue, otherValue);
                                }
                            }
                        }
                        _query += childValue;
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.Addition ||
                             _node.Nodetype == SqlLogicalNode.NodeType.Division ||
                             _node.Nodetype == SqlLogicalNode.NodeType.Multipication ||
                             _node.Nodetype == SqlLogicalNode.NodeType.Percentage ||
                             _node.Nodetype == SqlLogicalNode.NodeType.Substraction)
                    {
                        // Each operand is rendered separately. Text containing "@value_" has
                        // declared variables, and its last one holds that operand's result. The
                        // four cases decide whether each operand is a variable or literal text in
                        // the final SET.
                        string childValue1 = string.Empty;
                        string childValue2 = string.Empty;
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[0], ref childValue1, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[1], ref childValue2, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        // Left is computed and right is literal, so the left result is the
                        // variable just declared at _pos - 1. For left SUM(a) at @value_0 and
                        // right 2, this emits "SET @value_1 = @value_0 * 2".
                        if (childValue1.IndexOf("@value_") != -1 && childValue2.IndexOf("@value_") == -1)
                        {
                            _query += childValue1;
                            _query += string.Format("DECLARE @value_{0} float; \nSET @value_{0} = @value_{1} {2} {3};\n", _pos, _pos - 1, (string)_node.NodeValue, childValue2);
                            _pos++;
                        }
                        else if (childValue1.IndexOf("@value_") == -1 && childValue2.IndexOf("@value_") != -1)
                        {
                            _query += childValue2;
                            _query += string.Format("DECLARE @value_{0} float; \nSET @value_{0} = {1} {2} @value_{3};\n", _pos, childValue1, (string)_node.NodeValue, _pos - 1);
                            _pos++;
                        }
                        else if (childValue1.IndexOf("@value_") != -1 && childValue2.IndexOf("@value_") != -1)
                        {
                            _query += childValue1;
                            _query += childValue2;
                            _query += string.Format("DECLARE @value_{0} float; \nSET @value_{0} = @value_{1} {2} @value_{3};\n", _pos, childValue2.IndexOf("DATEDIFF") == -1 ? _pos - 2 : _pos - 3, (string)_node.NodeValue, _pos - 1);
                            _pos++;
                        }
                        else if (childValue1.IndexOf("@value_") == -1 && childValue2.IndexOf("@value_") == -1)
                        {
                            _query += string.Format("DECLARE @value_{0} float; \nSET @value_{0} = {1} {2} {3};\n", _pos, childValue1, (string)_node.NodeValue, childValue2);
                            _pos++;
                        }
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.Condition || _node.Nodetype == SqlLogicalNode.NodeType.AndOp || _node.Nodetype == SqlLogicalNode.NodeType.OrOp)
                    {
                        string childValue = string.Empty;
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[0], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        childValue += string.Format(" {0} ", _node.NodeValue);
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[1], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        _whereStatment += childValue;
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.Comma)
                    {
                        string childValue = string.Empty;
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[0], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        childValue += string.Format(" {0} ", _node.NodeValue);
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[1], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        _query += childValue;
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.As)
                    {
                        string childValue = string.Empty;
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[0], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        _query = childValue;
                        childValue = string.Empty;
                        GetNodeCustomQuery((SqlLogicalNode)_node.Children[1], ref childValue, ref _pos, ref _whereStatment, ref _tables, ref _paramName);
                        _paramName = childValue;
                    }
                    else if (_node.Nodetype == SqlLogicalNode.NodeType.ColumnName)
                    {
                        // A value containing "dbo." is treated as a column reference that needs
                        // its own SELECT into a new variable. Anything else, such as a number, is
                        // written inline as text.
                        if (((string)_node.NodeValue).ToLower().IndexOf("dbo.") != -1)
                        {
                            _query += string.Format("DECLARE @value_{0} float; \nSELECT @value_{0} = {1} {2} {3} #SOURCES #CONDITIONS ;\n", _pos, (string)_node.NodeValue);
                            _pos++;
                        }
                        else
                        {
                            _query += string.Format(" {0} ", _node.NodeValue);
                        }
                    }
                }
                else
                {
                    // For leaf "dbo.[AgentSession].[userId]" at _pos 3 this emits "DECLARE
                    // @value_3 float; SELECT @value_3 = dbo.[AgentSession].[userId]  #SOURCES
                    // #CONDITIONS ;" and _pos moves to 4.
                    if (((string)_node.NodeValue).ToLower().IndexOf("dbo.") != -1)
                    {
                        _query += string.Format("DECLARE @value_{0} float; \nSELECT @value_{0} = {1}  #SOURCES #CONDITIONS ;\n", _pos, (string)_node.NodeValue);
                        _pos++;
                    }
                    else
                    {
                        _query += string.Format(" {0} ", _node.NodeValue);
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and false returned. Text already appended to the ref
                // arguments is kept, but GenerateNodeSQLStatement abandons the whole batch on
                // false.
                VxLogger.Instance.LogError("Exception in DashboardQueryBuilder method: GetNodeCustomQuery();", exc);
                return false;
            }
            return true;
        }
    }
}
