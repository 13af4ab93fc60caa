/*
 * Reads and writes rows of the FiltersDefinition table as filter objects, and also looks up one
 * filter definition in a per-project table that the caller names. Insert, Update and Delete run on
 * the connection of a transaction the caller owns, and they do not open or close that connection
 * themselves. Every list loader builds a query on the system database connection and hands it to
 * GetListInfos. GetListInfos opens that connection, turns each row into a FilterInfo keyed by
 * FilterID and ProjectID, and closes the connection again. All values go into the SQL as
 * parameters through ProviderFactory.Instance.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.DataLayer;
using Torrira.Data;
using Torrira.Service;

namespace Torrira.Common.Data
{
    [Serializable]
    public class FilterInfoDB
    {
        public FilterInfoDB()
        { }

        /// <summary>
        /// Adds one filter row using the FilterID the caller supplies; nothing here generates it.
        /// The returned key holds ProjectID and FilterID taken from the arguments, which are the
        /// two fields Update and Delete read back.
        /// </summary>
        public static DataPrimaryKey Insert(IDbTransaction transaction, int projectID, int filterID, string filterTitle, string dataXML)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection,
                "INSERT INTO FiltersDefinition (FilterID, ProjectID, FilterTitle, DataXML) VALUES (@FilterID, @ProjectID, @FilterTitle, @DataXML)");
            command.Transaction = transaction;

            command.Parameters.Add(providerFactory.GetParameterValue("FilterID", DbType.Int32, filterID));
            command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
            command.Parameters.Add(providerFactory.GetParameterValue("FilterTitle", DbType.AnsiString, filterTitle));
            command.Parameters.Add(providerFactory.GetParameterValue("DataXML", DbType.AnsiString, dataXML));

            providerFactory.ExecuteNonQuery(command);

            return new DataPrimaryKey { Fields = { { "ProjectID", projectID }, { "FilterID", filterID } } };
        }

        /// <summary>
        /// Rewrites only the title and XML of one row. The WHERE values come from primaryKey, not
        /// from the projectID and filterID arguments, so the key columns of a row are never changed
        /// here.
        /// </summary>
        public static DateTime Update(IDbTransaction transaction, DataPrimaryKey primaryKey, int projectID, int filterID, string filterTitle, string dataXML)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection,
                "UPDATE FiltersDefinition SET FilterTitle = @FilterTitle, DataXML = @DataXML WHERE FilterID = @FilterID AND ProjectID = @ProjectID");
            command.Transaction = transaction;

            command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, (int)primaryKey.Fields["ProjectID"]));
            command.Parameters.Add(providerFactory.GetParameterValue("FilterID", DbType.Int32, (int)primaryKey.Fields["FilterID"]));
            command.Parameters.Add(providerFactory.GetParameterValue("FilterTitle", DbType.AnsiString, filterTitle));
            command.Parameters.Add(providerFactory.GetParameterValue("DataXML", DbType.AnsiString, dataXML));

            // The result is the second column of the last row the command returns, read as a date.
            // If the command yields no row, the method returns year 1, which is DateTime.MinValue.
            IDataReader reader = providerFactory.GetReader(command);
            DateTime lastModifiedDate = new DateTime(1, 1, 1, 0, 0, 0, 0);
            while (reader.Read())
            {
                reader.GetInt32(0);
                lastModifiedDate = reader.GetDateTime(1);
            }
            reader.Close();

            return lastModifiedDate;
        }

        /// <summary>
        /// Removes the row that matches both key fields and returns the count reported by the
        /// provider's ExecuteNonQuery. The key must hold int values under "ProjectID" and
        /// "FilterID", or the casts throw.
        /// </summary>
        public static int Delete(IDbTransaction transaction, DataPrimaryKey primaryKey)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(transaction.Connection,
                "DELETE FROM FiltersDefinition WHERE FilterID = @FilterID AND ProjectID = @ProjectID");
            command.Transaction = transaction;

            command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, (int)primaryKey.Fields["ProjectID"]));
            command.Parameters.Add(providerFactory.GetParameterValue("FilterID", DbType.Int32, (int)primaryKey.Fields["FilterID"]));

            return providerFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Shared loader for every list query. It opens the command's connection itself and closes
        /// it in finally, so the connection must arrive not yet open. Rows are appended in query
        /// order after whatever the list already holds.
        /// </summary>
        private static void GetListInfos(FilterInfos list, IDbCommand command, bool _addBlankInfo = false)
        {
            command.Connection.Open();
            IDataReader reader = ProviderFactory.Instance.GetReader(command);

            try
            {
                FilterInfo info;
                DataPrimaryKey primaryKey;

                // Ordinals are looked up once by column name, so each query must select columns
                // with exactly these names; their order in the SELECT does not matter.
                int filterIDOrdinal = reader.GetOrdinal("FilterID");
                int projectIDOrdinal = reader.GetOrdinal("ProjectID");
                int filterTitleOrdinal = reader.GetOrdinal("FilterTitle");
                int dataXMLOrdinal = reader.GetOrdinal("DataXML");

                // The optional blank entry goes first, with key 0/0 and empty strings, so a list
                // built with it is never empty, even when the query finds nothing.
                if (_addBlankInfo)
                {
                    info = new FilterInfo();
                    primaryKey = new DataPrimaryKey();
                    primaryKey.Fields.Add("FilterID", 0);
                    primaryKey.Fields.Add("ProjectID", 0);
                    info.PrimaryKey = primaryKey;
                    info.FilterID = 0;
                    info.ProjectID = 0;
                    info.FilterTitle = "";
                    info.DataXML = "";
                    // MarkUnchanged runs after all the assignments, so each object ends in the
                    // unchanged state whatever its setters flagged.
                    info.MarkUnchanged();
                    list.Add(info);
                }

                while (reader.Read())
                {
                    info = new FilterInfo();
                    primaryKey = new DataPrimaryKey();
                    primaryKey.Fields.Add("FilterID", reader.GetInt32(filterIDOrdinal));
                    primaryKey.Fields.Add("ProjectID", reader.GetInt32(projectIDOrdinal));
                    info.PrimaryKey = primaryKey;
                    info.FilterID = reader.GetInt32(filterIDOrdinal);
                    info.ProjectID = reader.GetInt32(projectIDOrdinal);
                    info.FilterTitle = reader.GetString(filterTitleOrdinal);
                    info.DataXML = reader.GetString(dataXMLOrdinal);
                    info.MarkUnchanged();
                    list.Add(info);
                }
            }
            finally
            {
                reader.Close();
                command.Connection.Close();
            }
        }

        public static void GetAll(FilterInfos list)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(),
                "SELECT FilterID, ProjectID, FilterTitle, DataXML FROM FiltersDefinition ORDER BY FilterTitle");

            GetListInfos(list, command);
        }

        /// <summary>
        /// A filter also counts for the project when its ProjectID is the k_id of a tblpages row
        /// named 'InterviewerProjectId' whose staticvalue equals the given ID as text. For example,
        /// projectID 12 also picks up filters whose ProjectID is the k_id of such a row with
        /// staticvalue '12'.
        /// </summary>
        public static void GetByProjectIDAndName(FilterInfos list, int projectID, string filterTitle)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(),
                "SELECT FilterID, ProjectID, FilterTitle, DataXML FROM FiltersDefinition WHERE (ProjectID = @ProjectID or (projectId in " +
                "(select k_id from tblpages where Name='InterviewerProjectId' and staticvalue=cast(@projectId as varchar))))" +
                " AND FilterTitle = @FilterTitle ORDER BY FilterTitle");

            command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));
            command.Parameters.Add(providerFactory.GetParameterValue("FilterTitle", DbType.AnsiString, filterTitle));

            GetListInfos(list, command);
        }

        /// <summary>
        /// Filters on FilterID alone, so every row with that FilterID comes back, whatever its
        /// ProjectID.
        /// </summary>
        public static void GetByFilterID(FilterInfos list, int filterID)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(),
                "SELECT FilterID, ProjectID, FilterTitle, DataXML FROM FiltersDefinition WHERE FilterID = @FilterID ORDER BY FilterTitle");

            command.Parameters.Add(providerFactory.GetParameterValue("FilterID", DbType.Int32, filterID));

            GetListInfos(list, command);
        }

        public static void GetByFiltersID(FilterInfos list, string filterIDList)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            string[] filterIDs = (filterIDList ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // With no IDs the list is the literal NULL, and FilterID IN (NULL) matches no row, so
            // a null or empty input yields an empty result instead of invalid SQL.
            string parameterNames = filterIDs.Length == 0 ? "NULL" : string.Join(", ", filterIDs.Select((filterID, index) => "@FilterID" + index));
            IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(),
                "SELECT FilterID, ProjectID, FilterTitle, DataXML FROM FiltersDefinition WHERE FilterID in (" + parameterNames + ") ORDER BY FilterTitle");

            for (int index = 0; index < filterIDs.Length; index++)
                command.Parameters.Add(providerFactory.GetParameterValue("FilterID" + index, DbType.AnsiString, filterIDs[index].Trim()));

            GetListInfos(list, command);
        }

        /// <summary>
        /// Uses the same tblpages match as GetByProjectIDAndName and adds the blank first entry
        /// only when addBlank is true; the overload below always adds it.
        /// </summary>
        public static void GetByProjectID(FilterInfos list, int projectID, bool addBlank)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(),
                "SELECT FilterID, ProjectID, FilterTitle, DataXML FROM FiltersDefinition WHERE ProjectID = @ProjectID or " +
                "(projectId in (select k_id from tblpages where Name='InterviewerProjectId' and staticvalue=cast(@projectId as varchar))) ORDER BY FilterTitle");

            command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));

            GetListInfos(list, command, addBlank);
        }

        public static void GetByProjectID(FilterInfos list, int projectID)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbCommand command = providerFactory.GetSqlCommand(providerFactory.GetSystemDBConnection(),
                "SELECT FilterID, ProjectID, FilterTitle, DataXML FROM FiltersDefinition WHERE ProjectID = @ProjectID or " +
                "(projectId in (select k_id from tblpages where Name='InterviewerProjectId' and staticvalue=cast(@projectId as varchar))) ORDER BY FilterTitle");

            command.Parameters.Add(providerFactory.GetParameterValue("ProjectID", DbType.Int32, projectID));

            GetListInfos(list, command, true);
        }
        /// <summary>
        /// This function is used to get the FilterDefinition of an action, based on actionID, from the given table.
        /// </summary>
        /// <param name="_projectId"></param>
        /// <param name="_actionID"></param>
        /// <param name="_tableName"></param>
        /// <returns>the filter definition</returns>
        public string GetXMLByFilterID(int _projectId, int _actionID, string _tableName)
        {         
            // The table name is spliced into the SQL text, so only letters, digits, underscores,
            // dots and square brackets are accepted. "dbo.[Actions]" passes, while a name
            // containing a space or semicolon throws ArgumentException before any database call.
            if (string.IsNullOrEmpty(_tableName) || !Regex.IsMatch(_tableName, @"^[A-Za-z0-9_\.\[\]]+$"))
                throw new ArgumentException("Invalid table name.", "_tableName");

            // Unlike the static methods, this reads from the project's own database through a
            // client created for _projectId. The int action ID is formatted straight into the
            // text, and the scalar result is returned as a string.
            VxDbClient dbClient = BaseBusinessClass.CreateProjectDbClient(_projectId);
            string sql = string.Format("SELECT FilterDefinition FROM {0} WHERE ActionId = {1}", _tableName, _actionID);
            var filterDefinition = dbClient.RetrieveScalar(sql.ToString());
            return filterDefinition.ToString();

        }
    }
}
