/*
 * Saves a set of registered persistable objects inside one database transaction. The objects are
 * saved in the order they were added. The method uses the Connection property, or a new connection
 * from the provider factory when none is set. Any exception rolls everything back and is rethrown,
 * and the connection is closed either way.
 */
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Torrira.Service;


namespace Torrira.Common.DataAccess
{
    public class PersistenceManager
    {

        #region Members

        private ArrayList _alIPeristable;
        private IDbConnection _connection;
        #endregion

        #region Properties

        public IDbConnection Connection
        {
            get
            {
                return _connection;
            }
            set
            {
                _connection = value;
            }

        }
        #endregion

        #region Constructor
        public PersistenceManager()
        {
            _alIPeristable = new ArrayList();
        }
        #endregion

        #region Methods

        public void addReference(Torrira.Common.DataLayer.IPersistable persistentObject)
        {
            _alIPeristable.Add(persistentObject);
        }

        public void Persist()
        {
            IDbConnection cn;
            if (_connection != null)
                cn = _connection;
            else
                cn = ProviderFactory.Instance.GetConnection();

            // Persist opens the connection itself, so the connection must be closed on entry.
            cn.Open();
            IDbTransaction transaction = cn.BeginTransaction();
            try
            {
                foreach (object persistentObject in _alIPeristable)
                {
                    ((Torrira.Common.DataLayer.IPersistable)persistentObject).Save(transaction);
                }
                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
            finally
            {
                cn.Close();
            }
        }
    }
    #endregion
}
