/*
 * Reads and saves per-user case access restrictions held in the CaseAccessRestriction table of a
 * project database. Each restriction row carries a criterion text, and a user's enabled criteria
 * are combined with AND into one condition. Editing works on a DataSet. FillRestrictionDefinition
 * loads the rows into a new table, and the caller edits that table. UpdateStratum then stamps the
 * added and modified rows and writes inserts, updates and deletes back through commands bound to
 * the table's columns. The same select text serves both loading and writing back, so the table
 * schema matches the commands.
 */
using System;
using System.Data;
using Torrira.Common.DataAccessLayer;
using DirectoryServer;
using System.Text;


namespace Torrira.Data
{
    [Serializable]
    public class CaseRestrictionDefinition : BaseBusinessClass
    {

        /// <summary>
        /// Selects every restriction in the project database ordered by UserId, with no filter on
        /// projectId. Its column list must match the parameter source columns used in
        /// UpdateStratum.
        /// </summary>
        const string _sqlCaseRestriction = " SELECT  CaseAccessRestrictionId,\r\n                                                              UserId,\r\n                                                              Criterion,\r\n                                                              Comment,\r\n                                                              [Enabled],\r\n                                                              projectId, \r\n                                                              modifiedBy, \r\n                                                              modified\r\n                                                        FROM CaseAccessRestriction\r\n                                                        ORDER BY UserId\r\n                                                            ";
        public void FillRestrictionDefinition(uint _projectId, DataSet _dataset, string _tablename)
        {
            VxDbClient db = BaseBusinessClass.CreateProjectDbClient((int)_projectId);
            // Tables.Add creates the table under the given name, so that name must not already
            // exist in the DataSet; the rows are loaded into the new table.
            db.ExecuteQuery(_sqlCaseRestriction, _dataset.Tables.Add(_tablename), false);
        }

        /// <summary>
        /// Joins all enabled criteria of the user with AND; e.g. "A" and "B" become "(A) AND (B)".
        /// Returns an empty string when the user has none.
        /// </summary>
        public string GetUserCaseRestrictionAcces(uint _projectId, int _userId)
        {
            VxDbClient db = BaseBusinessClass.CreateProjectDbClient((int)_projectId);
            string sql = " SELECT Criterion\r\n                                                        FROM CaseAccessRestriction\r\n                                                        Where UserId=@CrUser AND Enabled=1";
            // Only the user's enabled rows are read. Each criterion is wrapped in parentheses, so
            // an OR inside one criterion cannot change the meaning of the AND.
            DataSet ds = db.ExecuteQuery(sql, new VxDbParameter[] { new VxDbParameter(VxDbType.SqlServer, "@CrUser", _userId) });

            if (ds != null)
            {
                int rownum = 0;
                StringBuilder cond = new StringBuilder();

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The first criterion gets no AND prefix, so a single criterion A yields just
                    // "(A)".
                    if (rownum == 0)
                    {
                        cond.Append("(" + dr["Criterion"]?.ToString() + ")");
                    }
                    else
                    {
                        cond.Append(" AND (" + dr["Criterion"]?.ToString() + ")");
                    }

                    rownum++;
                }

                return cond.ToString();
            }

            // Null is returned only when the query gives no DataSet. Callers must tell this apart
            // from the empty string returned for a user without criteria.
            return null;
        }

        public int UpdateStratum(uint _projectID, int _userID, DataSet _dataset, string _tablename)
        {
            VxDbClient db = BaseBusinessClass.CreateProjectDbClient((int)_projectID);

            // ValidateStratum runs first and stamps the changed rows; 0 is returned when it
            // reports failure.
            if (ValidateStratum(_projectID, _userID, _dataset, _tablename))
            {
                VxDbCommand cmdInsert = new VxDbCommand(VxDbType.SqlServer,
                    " INSERT INTO [CaseAccessRestriction]\r\n                                           (\r\n                                            [UserId]\r\n                                           ,[Criterion]\r\n                                           ,[Comment]\r\n                                           ,[Enabled]\r\n                                           ,[projectId]\r\n                                           ,[modifiedBy]\r\n                                           ,[modified])\r\n                                            VALUES \r\n                                             ( \r\n                                            @UserId\r\n                                           ,@Criterion\r\n                                           ,@Comment\r\n                                           ,@Enabled\r\n                                           ,@projectId\r\n                                           ,@modifiedBy\r\n                                           ,@modified )");
                // Each parameter is bound to the same-named column of the row being written, so
                // the adapter takes its values from each Added row.
                cmdInsert.Parameters.Add("@UserId", 8, 0, "UserId");
                cmdInsert.Parameters.Add("@Criterion", 22, 7500, "Criterion");
                cmdInsert.Parameters.Add("@Comment", 12, 4000, "Comment");
                cmdInsert.Parameters.Add("@Enabled", 2, 0, "Enabled");
                cmdInsert.Parameters.Add("@projectId", 8, 0, "projectId");
                cmdInsert.Parameters.Add("@modifiedBy", 8, 0, "modifiedBy");
                cmdInsert.Parameters.Add("@modified", 4, 0, "modified");

                VxDbCommand cmdUpdate = new VxDbCommand(VxDbType.SqlServer,
                    "UPDATE [CaseAccessRestriction]\r\n                                                                              SET   \r\n                                                                               [UserId] = @UserId\r\n                                                                              ,[Criterion] = @Criterion\r\n                                                                              ,[Comment] = @Comment \r\n                                                                              ,[Enabled] = @Enabled\r\n                                                                              ,[projectId] = @projectId \r\n                                                                              ,[modifiedBy] = @modifiedBy\r\n                                                                              ,[modified] = @modified \r\n                                                                                WHERE CaseAccessRestrictionId = @CaseAccessRestrictionId ");
                // Rows are matched on their key, and the remaining columns, UserId and projectId
                // included, are overwritten from the row.
                cmdUpdate.Parameters.Add("@CaseAccessRestrictionId", 8, 0, "CaseAccessRestrictionId");
                cmdUpdate.Parameters.Add("@UserId", 8, 0, "UserId");
                cmdUpdate.Parameters.Add("@Criterion", 22, 7500, "Criterion");
                cmdUpdate.Parameters.Add("@Comment", 12, 4000, "Comment");
                cmdUpdate.Parameters.Add("@Enabled", 2, 0, "Enabled");
                cmdUpdate.Parameters.Add("@projectId", 8, 0, "projectId");
                cmdUpdate.Parameters.Add("@modifiedBy", 8, 0, "modifiedBy");
                cmdUpdate.Parameters.Add("@modified", 4, 0, "modified");

                // The IS NOT NULL guard makes the statement do nothing for a row without a key.
                VxDbCommand cmdDelete = new VxDbCommand(VxDbType.SqlServer,
                    "IF @CaseAccessRestrictionId IS NOT NULL BEGIN DELETE [CaseAccessRestriction] WHERE CaseAccessRestrictionId = @CaseAccessRestrictionId END");
                cmdDelete.Parameters.Add("@CaseAccessRestrictionId", 8, 0, "CaseAccessRestrictionId");

                // Writes the DataSet table back using the select text and the three commands, and
                // returns whatever UpdateFromSelectWithTable returns.
                return db.UpdateFromSelectWithTable(_dataset, _tablename, _sqlCaseRestriction, cmdUpdate, cmdDelete, cmdInsert);

            }
            return 0;
        }

        public bool ValidateStratum(uint _projectID, int _userID, DataSet _dataset, string _tablename)
        {
            // Stamps Added and Modified rows with the project and user through
            // VxDataTools.StampRow, leaving Deleted and unchanged rows alone. The table must exist
            // in the DataSet, because Tables[name] yields null for a missing name.
            foreach (DataRow row in _dataset.Tables[_tablename].Rows)
            {
                if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
                    VxDataTools.StampRow(_projectID, _userID, row, true);
            }
            // Returns true in every case, so as written this check never blocks the save in
            // UpdateStratum.
            return true;
        }
    }
}
