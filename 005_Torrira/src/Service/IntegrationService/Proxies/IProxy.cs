/*
 * Declares what the integration service asks of an external system: user and group administration,
 * respondent upload and synchronization, survey lifecycle and questionnaire import, quota
 * synchronization, panelist rewards and MarketSight datasets. Most calls are scoped by a project
 * or module id, and GetModuleId turns a project id into a module id. Type reports which ProxyType
 * an implementation stands for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torrira.Business;
using Torrira.Business.Acuity;
using Torrira.Business.Acuity.DTO;
using Torrira.Business.Enums;
using Torrira.Service.IntegrationService.Data;
using Torrira.Service.IntegrationService.Proxies.Acuity4DTO;
using Torrira.Service.IntegrationService.Tasks;

namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IProxy
    {
        ProxyType Type { get; }
        IDirectoryServerTypeDefinition GetModuleDefinition();
        int GetModuleId(int projectId);

        IUser GetUser(string userName);
        IEnumerable<int> CreateUsers(IEnumerable<IUser> users);
        bool UpdateUsers(IEnumerable<IUser> users);
        bool DeleteUser(int user);

        IUserGroup CreateGroup(string groupName);
        IUserGroup GetGroup(string groupName);
        void LinkUsersToGroup(int groupId, int[] userIds);

        void UpdateAuthenticationSettings(IAuthenticationSettings settings);

        void LinkRespondents(int projectId, int moduleId, IEnumerable<IRespondent> respondents);
        RespondentBatchResult UploadRespondents(int projectId, int moduleId, IRespondent[] respondents, DateTime lastSyncDate);
        /// <summary>
        /// Pairs with GetRespondents: the ids returned here match its respondentIdsToSync
        /// parameter, both take a lastSyncDate, top limits the request, and a latest modified date
        /// comes back through the out parameter.
        /// </summary>
        IEnumerable<int> GetModifiedRespondentIds(int moduleId, DateTime lastSyncDate, int top, out DateTime latestModifiedDate);
        IEnumerable<IRespondent> GetRespondents(int projectId, int moduleId, int[] respondentIdsToSync, DateTime lastSyncDate);
        bool DeleteUntouchedRespondent(int moduleId, int respondentId);
        bool DeleteRespondent(int moduleId, int respondentId);

        UserFoldersResult GetUserFolders();
        UserSurveysResult GetUserSurveys();
        SurveyActionDTO GetSurvey(int surveyId);
        void CreateSurvey(UserInfoDTO userInfo, int moduleId, ISurvey survey);
        void UpdateSurvey(int surveyId, ISurvey survey);
        void DeleteSurvey(int surveyId);
        void DeploySurvey(int surveyId);
        void StartSurvey(int surveyId);
        void StopSurvey(int surveyId);
        /// <summary>
        /// Takes the questionnaire as a DataTable with an extract result string and import options,
        /// and returns a sequence of strings.
        /// </summary>
        IEnumerable<string> SynchronizeSurvey(UserInfoDTO userInfo, int moduleId, int surveyId, DataTable survey, string extractResult, ImportQuestionnaireOptions importType);
        void SynchronizeTranslations(UserInfoDTO userInfo, int moduleId, int surveyId, DataTable translations, IEnumerable<string> languages);

        // quotas
        void UpdateQuotasSynchronization(int moduleId, bool synchronize);
        void SynchronizeQuotas(int moduleId, IQuotaSettings settings, IEnumerable<IQuota> quotas);

        // rewards
        void GivePanelistReward(int panelistId, PointsSource source, int sourceId, PointsOperation operation, int points, string message);

        // marketsight
        int UpdateMarkeSightDataSet(int projectId, string projectName, string projectFolderPath, string filename, byte[] fileBytes, MarketSightExtractionType type);
        IEnumerable<int> GetMarketSightDataSetRespondents(int projectId);
        void AddDatasetExtractionRespondents(int extractionId, IEnumerable<int> respondentIds);
    }

    /// <summary>
    /// Identifies the proxy implementation; Acuity4 is pinned to 0 so its stored byte stays fixed.
    /// </summary>
    public enum ProxyType : byte
    {
        Acuity4 = 0
    }
}
