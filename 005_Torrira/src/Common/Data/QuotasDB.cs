/*
 * Loads the Quota table's rows with a positive stratum, each with its criterion text, into a
 * QuotasObjects list, and can run a raw SQL statement on a given connection.
 */
namespace Torrira.Common.Data
{
    using System;
    using System.Data;
    using Torrira.Common.DataLayer;
    using Torrira.Service;
    using System.Data.SqlClient;
    using System.Linq;

    /// <summary>
    /// Summary description for QuotasDB.
    /// </summary>
    [Serializable]
    public class QuotasDB
	{
        public QuotasDB()
        {
        }

        /// <summary>
        /// Builds a QuotasObject for each row, keyed on qtStratum, and appends it to list. The
        /// setters call MarkUpdated, so MarkUnchanged is called last to leave freshly loaded items
        /// marked unchanged. qtCriterion must be non-null in the database because GetString is
        /// used.
        /// </summary>
        private static void GetListInfos(QuotasObjects list, IDbCommand command)
        {
            IDataReader reader = ProviderFactory.Instance.GetReader(command);
            try
            {
                QuotasObject CheckMeListItem;
                DataPrimaryKey key;

                int order_Stratum = reader.GetOrdinal("qtStratum");
                int order_Criterion = reader.GetOrdinal("qtCriterion");

                while (reader.Read())
                {
				    CheckMeListItem = new QuotasObject();
                    key = new DataPrimaryKey();
                    key.Fields.Add("qtStratum", reader.GetInt32(order_Stratum));
                    CheckMeListItem.PrimaryKey = key;
                    CheckMeListItem.qtStratum = reader.GetInt32(order_Stratum);
                    CheckMeListItem.qtCriterion = reader.GetString(order_Criterion);
                    CheckMeListItem.MarkUnchanged();
                    list.Add(CheckMeListItem);
                }
            }
            finally
			{
                reader.Close();
            }
        }

        public static void GetAll(IDbConnection connection, QuotasObjects list, int projectid)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            // Only rows with qtStratum above zero are read, so stratum zero and negative strata
            // are skipped.
            string sqlstatement = "Select qtStratum, qtCriterion from Quota where qtStratum > 0";
            IDbCommand command = factory.GetSqlCommand(connection, sqlstatement);
            GetListInfos(list, command);
        }

        public static void ExecuteQuery(IDbConnection connection, string sqlquery, int projectid)
        {
            IProviderFactory factory = ProviderFactory.Instance;

            IDbCommand command = factory.GetSqlCommand(connection, sqlquery);
            // The connection must be closed on entry; this method opens it for the one statement
            // and closes it afterwards.
            connection.Open();
            command.ExecuteNonQuery();
            connection.Close();
        }
    }
}
