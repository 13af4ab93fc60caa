namespace Torrira.Common.Data
{
    using System;
    using System.Data;
    using Torrira.Common.DataLayer;
    using Torrira.Service;

    /// <summary>
    /// This class will be in charge of managing the relation between projects and reports. It will
    /// centralize the two "entities" together in one from which the client - the GUI - will be able 
    /// to manipulate them.
    /// </summary>
    [Serializable]
    public class ReportGroupsManager
    {
        /// <summary>
        /// Handler that removes every report definition of a deleted group in its own transaction
        /// on the system database. itemkind and oSender are not used.
        /// </summary>
        public static void ReportGroupDeletedEvent(DirectoryServer.DirectoryServerClient oSender, uint id, uint itemkind)
        {
            IDbConnection connection = ProviderFactory.Instance.GetSystemDBConnection();
            connection.Open();
            IDbTransaction transaction = connection.BeginTransaction();
            try
            {
                DataPrimaryKey _PrimaryKey = new DataPrimaryKey();
                // The id is stored as a uint; DeleteByGroupID unboxes it as uint, so storing an
                // int would throw InvalidCastException.
                _PrimaryKey.Fields.Add("GroupID", id);

                ReportInfoDB.DeleteByGroupID(transaction, _PrimaryKey);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                // Rethrowing with "throw ex" resets the stack trace to this method.
                throw ex;
            }
            finally
            {
                // The connection is closed even if rollback throws.
                connection.Close();
            }
        }
    }
}
