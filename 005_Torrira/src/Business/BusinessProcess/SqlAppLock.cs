/*
 * Guards quota calculation for one project with an exclusive SQL Server application lock, named
 * from the project id and owned by the database session. The constructor opens a project database
 * client, and GetLock, IsLocked and ReleaseLock send their lock SQL through it. Because the lock
 * belongs to the session, the release has to come from the same session that took it. GetLock and
 * IsLocked rethrow any failure as QuotaCalculationAppLockException.
 */
using Torrira.Business.Exceptions;
using Torrira.Data;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Business.BusinessProcess
{
    public class QuotaCalculationAppLockException : LocalizableException
    {
        public QuotaCalculationAppLockException(string _message) : base(_message)
        {
            // ErrorCode is the message with every ## removed, so a key written as ##Key## becomes
            // Key.
            ErrorCode = _message.Replace("##","");
        }
    }

    public class SqlAppLock : BaseBusinessClass
    {
        public VxDbClient vxDbClient;
        public int projectId;

        public SqlAppLock(int projectId)
        {
            this.projectId = projectId;
            vxDbClient = CreateProjectDbClient(projectId, false, true);
        }

        public bool GetLock()
        {
            try
            {
                var sSql =
                    $"IF(APPLOCK_TEST('public', '{GetLockResource()}', 'Shared', 'Session') = 1) BEGIN DECLARE @result int; EXEC @result = sp_getapplock @DbPrincipal='public',@Resource = '{GetLockResource()}',@LockMode = 'Exclusive',@LockOwner='Session' SELECT @result END ELSE BEGIN SELECT 1 END";
                // APPLOCK_TEST returns 1 when a shared lock could be granted, and only then is the
                // exclusive lock requested. Only a result of 0 counts as acquired; the else
                // branch's 1 gives false.
                return System.Convert.ToInt16(vxDbClient.RetrieveScalar(sSql)) == 0;
            } catch (System.Exception ex)
            {
                throw new QuotaCalculationAppLockException(ex.Message);
            }
        }

        public bool IsLocked(bool closeConnection = false)
        {
            try
            {
                var sSql = $"SELECT APPLOCK_TEST('public', '{GetLockResource()}', 'Shared', 'Session');";

                // APPLOCK_TEST returns 0 when a shared lock cannot be granted, so true means the
                // lock is held exclusively.
                var returnValues = System.Convert.ToInt16(vxDbClient.RetrieveScalar(sSql)) == 0;

                if (closeConnection)
                {
                    vxDbClient.CloseConnection();
                }
                return returnValues;
            }
            catch (System.Exception ex)
            {
                throw new QuotaCalculationAppLockException(ex.Message);
            }
        }

        public void ReleaseLock(bool closeConnection = true)
        {
            try
            {
                var sSql =
                    $"DECLARE @result int; EXEC @result = sp_releaseapplock @Resource = '{GetLockResource()}', @DbPrincipal='public',@LockOwner='Session';";
                var returnValue = System.Convert.ToInt16(vxDbClient.RetrieveScalar(sSql));
                if (closeConnection)
                {
                    vxDbClient.CloseConnection();
                }
                // The connection is closed before this check, so it closes even when the release
                // reports failure.
                if (returnValue < 0)
                {
                    throw new QuotaCalculationAppLockException("##Quota_ActiveSqlLock_ErrorInReleaseLock##");
                }
            }
            catch (QuotaCalculationAppLockException ex)
            {
                // Only this exception type is rewrapped; other exceptions from the client pass
                // through unchanged.
                throw new QuotaCalculationAppLockException(ex.Message);
            }
        }

        public void Close()
        {
            vxDbClient.CloseConnection();
        }

        public string GetLockResource()
        {
            // Gives one resource per project; for example, project 42 gives QUOTALOCKFOR_42.
            return $"QUOTALOCKFOR_{projectId}";
        }
    }

}
