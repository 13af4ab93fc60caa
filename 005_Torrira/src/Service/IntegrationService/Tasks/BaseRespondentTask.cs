using System;
using System.Collections.Generic;
using Torrira.Service.IntegrationService.Data;
using Torrira.Service.IntegrationService.Proxies;
using Torrira.Service.IntegrationService.Proxies.Acuity4DTO;

namespace Torrira.Service.IntegrationService.Tasks
{
    /// <summary>
    /// A task that moves respondents between the project and the survey platform through a proxy.
    /// </summary>
    public abstract class BaseRespondentTask
    {
        protected BaseRespondentTask(IProxy proxy, IntegrationTaskDTO taskInfo, IntegrationServiceDataManager dataManager, UserInfoDTO userInfo)
        {
            Proxy = proxy;
            TaskInfo = taskInfo;
            DataManager = dataManager;
            UserInfo = userInfo;
        }

        protected IProxy Proxy { get; private set; }
        protected IntegrationTaskDTO TaskInfo { get; private set; }
        protected IntegrationServiceDataManager DataManager { get; private set; }
        protected UserInfoDTO UserInfo { get; private set; }

        public new abstract TaskType GetType();

        public abstract IntegrationTaskResult Execute();

        /// <summary>
        /// Keeps the link of each respondent to its platform id in the project's IS_RespondentSync:
        /// a synced respondent is linked (an untouched one until the given number of days from now,
        /// when it may be deleted from the platform; 0: never), any other status drops the link.
        /// </summary>
        protected void UpdateRespondentsSyncStatus(int projectId, IEnumerable<RespondentMap> respondentIdsMapping, int daysInactiveBeforeAutoDelete)
        {
            using (var connection = DirectoryServerFacade.Current.GetProjectConnection(UserInfo, projectId))
            {
                connection.Open();
                foreach (var map in respondentIdsMapping)
                {
                    var linked = map.SyncStatus == RespondentSyncStatus.Synced || map.SyncStatus == RespondentSyncStatus.SyncedTouched;
                    using (var command = SqlCommandFactory.Create(linked
                        ? "UPDATE IS_RespondentSync SET A4SRespondentId = @a4sId, SyncStatus = @status, AutoDeleteDate = @autoDelete WHERE CCRespondentId = @ccId; "
                            + "IF @@ROWCOUNT = 0 INSERT INTO IS_RespondentSync (CCRespondentId, A4SRespondentId, SyncStatus, AutoDeleteDate) VALUES (@ccId, @a4sId, @status, @autoDelete)"
                        : "DELETE FROM IS_RespondentSync WHERE CCRespondentId = @ccId", connection))
                    {
                        command.Parameters.AddWithValue("ccId", map.CCID);
                        command.Parameters.AddWithValue("a4sId", map.A4SID);
                        command.Parameters.AddWithValue("status", (byte)map.SyncStatus);
                        command.Parameters.AddWithValue("autoDelete", map.SyncStatus == RespondentSyncStatus.Synced && daysInactiveBeforeAutoDelete > 0
                            ? (object)DateTime.UtcNow.AddDays(daysInactiveBeforeAutoDelete) : DBNull.Value);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
