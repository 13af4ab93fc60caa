/*
 * Reads and writes rows of the INTERVIEWER table, keyed by the intNumber column. The write methods
 * use the connection of a transaction the caller owns and set the command's transaction, so each
 * change belongs to that transaction. GetAll reads from the project's own database. GetListInfos
 * opens and closes that connection and turns each row into an InterviewerInfo whose key holds
 * "Number".
 */
using System;
using System.Data;
using Torrira.Service;

namespace Torrira.Common.Data
{
    [Serializable]
    public class InterviewerInfoDB
    {
        public InterviewerInfoDB()
        { }

        /// <summary>
        /// The caller supplies the number, and nothing here generates it. The returned key holds it
        /// under "Number", the only field Update and Delete read.
        /// </summary>
        public static Torrira.Common.DataLayer.DataPrimaryKey Insert(IDbTransaction transaction, int number, string initial, string name)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbConnection connection = transaction.Connection;
            IDbCommand command = providerFactory.GetSqlCommand(connection,
                "INSERT INTO INTERVIEWER (intNumber, intInitiale, intName) VALUES (@Number, @Initial, @Name)");
            command.Transaction = transaction;

            command.Parameters.Add(providerFactory.GetParameterValue("Number", DbType.Int32, number));
            command.Parameters.Add(providerFactory.GetParameterValue("Initial", DbType.AnsiString, initial));
            command.Parameters.Add(providerFactory.GetParameterValue("Name", DbType.AnsiString, name));
            providerFactory.ExecuteNonQuery(command);

            return new Torrira.Common.DataLayer.DataPrimaryKey { Fields = { { "Number", number } } };
        }

        /// <summary>
        /// Only intInitiale and intName are set, and the number argument is not used. The row is
        /// chosen by the key's "Number", which must be an int or the cast throws.
        /// </summary>
        public static DateTime Update(IDbTransaction transaction,Torrira.Common.DataLayer.DataPrimaryKey primaryKey, int number, string initial, string name)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbConnection connection = transaction.Connection;
            IDbCommand command = providerFactory.GetSqlCommand(connection,
                "UPDATE INTERVIEWER SET intInitiale = @Initial, intName = @Name WHERE intNumber = @Number");
            command.Transaction = transaction;

            command.Parameters.Add(providerFactory.GetParameterValue("Number", DbType.Int32, (int)primaryKey.Fields["Number"]));
            command.Parameters.Add(providerFactory.GetParameterValue("Initial", DbType.AnsiString, initial));
            command.Parameters.Add(providerFactory.GetParameterValue("Name", DbType.AnsiString, name));

            // The returned date is the second column of the last row the command yields, or year 1
            // (DateTime.MinValue) when it yields none.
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
        /// Returns the count the provider's ExecuteNonQuery reports for rows that match the key's
        /// number.
        /// </summary>
        public static int Delete(IDbTransaction transaction, Torrira.Common.DataLayer.DataPrimaryKey primaryKey)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            IDbConnection connection = transaction.Connection;
            IDbCommand command = providerFactory.GetSqlCommand(connection, "DELETE FROM INTERVIEWER WHERE intNumber = @Number");
            command.Transaction = transaction;

            command.Parameters.Add(providerFactory.GetParameterValue("Number", DbType.Int32, (int)primaryKey.Fields["Number"]));

            return providerFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Opens the command's connection and closes it in finally, so the connection must arrive
        /// closed. Rows are appended after any items the list already holds.
        /// </summary>
        private static void GetListInfos(InterviewerInfos list, IDbCommand command)
        {
            command.Connection.Open();
            IDataReader reader = ProviderFactory.Instance.GetReader(command);

            try
            {
                InterviewerInfo info;
                Torrira.Common.DataLayer.DataPrimaryKey primaryKey;

                int numberOrdinal = reader.GetOrdinal("intNumber");
                int initialOrdinal = reader.GetOrdinal("intInitiale");
                int nameOrdinal = reader.GetOrdinal("intName");

                while (reader.Read())
                {
                    info = new InterviewerInfo();
                    primaryKey = new Torrira.Common.DataLayer.DataPrimaryKey();
                    primaryKey.Fields.Add("Number", reader.GetInt32(numberOrdinal));
                    info.PrimaryKey = primaryKey;
                    info.Number = reader.GetInt32(numberOrdinal);
                    info.Initial = reader.GetString(initialOrdinal); ;
                    info.Name = reader.GetString(nameOrdinal);
                    // Each setter above flagged the object as updated; MarkUnchanged clears that,
                    // so a freshly loaded interviewer starts out unchanged.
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

        public static void GetAll(InterviewerInfos list, int projectID)
        {
            IProviderFactory providerFactory = ProviderFactory.Instance;
            // Reads from the connection for projectID, not from the system database, so the list
            // holds only that project database's interviewers. The query has no ORDER BY, so rows
            // come in whatever order the database returns.
            IDbConnection connection = providerFactory.GetProjectConnection(projectID);
            IDbCommand command = providerFactory.GetSqlCommand(connection,
                "SELECT intNumber, intInitiale, intName FROM INTERVIEWER");

            GetListInfos(list, command);
        }

        public static void GetByID(InterviewerInfos list, int number, string userName, string context, string sessionID, int projectID)
        {
        }
    }
}
