/*
 * Wraps directory-server access for the integration service. Initialize builds the single instance
 * exposed through Current. Construction optionally registers the service as a server item, storing
 * its machine name, version and proxy URL, then preloads company IDs and names into a
 * ContextCache. Context and administrator lookups check that cache under a lock, fall back to the
 * directory server on a miss and cache what they find. Writes to items happen only between
 * StartModification, when it returns 0, and a StopModification in a finally block.
 */
namespace Torrira.Service.IntegrationService
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using DirectoryServer.ProjectManagement;
    using Newtonsoft.Json;
    using Torrira.Common.Collections;
    using Torrira.Common.Logging;
    using Torrira.Data.Security;
    using Torrira.Service.IntegrationService.Data;
    using Torrira.Service.IntegrationService.Proxies;
    using DirectoryServer;
    public class DirectoryServerFacade
    {
        public const string ServerName = "IntegrationService";

        /// <summary>
        /// Null until Initialize runs; the public GetItemListByTypeDef reads it.
        /// </summary>
        public static DirectoryServerFacade Current { get; private set; }

        /// <summary>
        /// A connection exception is rethrown wrapped. A null client is only logged, and the facade
        /// is still constructed, which fetches a client again.
        /// </summary>
        public static void Initialize()
        {
            DirectoryServerClient directoryServerClient = null;
            try
            {
                directoryServerClient = DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not connect to Torrira Directory Server.", ex);
            }

            if (directoryServerClient == null)
            {
                VxLogger.Instance.LogError("Could not connect to Torrira Directory Server.");
            }

            Current = new DirectoryServerFacade();
        }

        /// <summary>
        /// Stays 0 unless RegisterAcuity4 finds or creates the server item; LogAndBroadcastError
        /// passes it either way.
        /// </summary>
        private uint serverId;
        /// <summary>
        /// Filled during construction and also used as the lock object for every lookup that reads
        /// or adds to it.
        /// </summary>
        private ContextCache contextCache;

        /// <summary>
        /// Most methods call this for each operation instead of keeping a client in a field.
        /// </summary>
        public DirectoryServerClient GetSystemClient()
        {
            return DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue);
        }

        /// <summary>
        /// The cache must be created here, because the lookup methods lock on contextCache and
        /// locking on null throws.
        /// </summary>
        public DirectoryServerFacade()
        {
            if (Configuration.ConfigService.Instance.GetBoolean("A4Proxy", false))
            {
                RegisterAcuity4();
            }

            InitializeContextCache();
        }

        /// <summary>
        /// Finds the server item by name or creates it. When a nonzero ID results, it writes the
        /// settings only if StartModification returns 0. StopModification runs in the finally block
        /// even when starting failed, and newValueSet tells it whether any write returned nonzero.
        /// </summary>
        private void RegisterAcuity4()
        {
            var dirsrv = GetSystemClient();
            var server = dirsrv.GetServerByName(ServerName);
            // A missing item, or one with ID 0, is created; if creation returns 0, nothing below
            // runs.
            serverId = server == null || (server.ID == 0)
                ? dirsrv.CreateServerItem(0x2713, 1U, ServerName) : server.ID;

            if (serverId != 0)
            {
                bool newValueSet = false;
                try
                {
                    if (dirsrv.StartModification(serverId) == 0)
                    {
                        // Read from the file version resource of the running assembly.
                        string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location)
                                 .FileVersion;

                        newValueSet |= (dirsrv.WriteServerSettings(serverId,(((uint) DbConstants.Category.TableProcess)), "System.ComputerName"
                                         , Environment.MachineName) != 0);
                        newValueSet |= (dirsrv.WriteServerSettings(serverId, (((uint)DbConstants.Category.TableProcess)), "System.Version"
                                         , version) != 0);

                        var settings = new Acuity4ProxyConfiguration(dirsrv.Context);
                        // The proxy URL is written only when it is non-empty.
                        if ((settings != null) && (!string.IsNullOrEmpty(settings.ServiceUrl)))
                        {
                            newValueSet |= (dirsrv.WriteServerSettings(serverId, (((uint)DbConstants.Category.TableProcess)), "A4SWebAPIUrl"
                                             , settings.ServiceUrl) != 0);
                        }
                    }
                }
                finally
                {
                    dirsrv.StopModification(serverId, newValueSet);
                }
            }
        }

        /// <summary>
        /// The whole check-then-add runs inside the lock, so two threads cannot both add the same
        /// name, which would make Dictionary.Add throw. A 0 from the server is not cached, so an
        /// unknown name is queried again on every call.
        /// </summary>
        private uint GetContextId(string contextName)
        {
            lock (contextCache)
            {
                var contextId = contextCache.GetId(contextName);
                if (contextId == 0)
                {
                    contextId = this.GetSystemClient().GetItemIdByName(0, (uint)ItemType.Company, 0, 0, contextName);
                    if (contextId > 0)
                    {
                        contextCache.Add(contextId, contextName);
                    }
                }
                return contextId;
            }
        }

        /// <summary>
        /// Same pattern as GetContextId, keyed by ID; an empty name from the server is returned but
        /// not cached.
        /// </summary>
        private string GetContextName(uint contextId)
        {
            lock (contextCache)
            {
                var contextName = contextCache.GetName(contextId);
                if (string.IsNullOrEmpty(contextName))
                {
                    contextName = GetSystemClient().GetItem(contextId).Name;
                    if (!String.IsNullOrEmpty(contextName))
                    {
                        contextCache.Add(contextId, contextName);
                    }
                }

                return contextName;
            }
        }

        /// <summary>
        /// Resolves the project's parent company outside the lock. On a cache miss it walks the
        /// company's top security group, then the "Administrators" group, then the "Administrator"
        /// user, and stores the result for that company.
        /// </summary>
        public int GetAdministratorUserId(int projectId)
        {
            var parentCompanyId = GetSystemClient().GetParentCompanyId((uint)projectId);
            lock (contextCache)
            {
                var administratorId = contextCache.GetContextAdministratorId(parentCompanyId);

                if (administratorId == 0)
                {
                    var dirsrv = GetSystemClient();

                    var groupsRootId = dirsrv.GetTopGroupWithKind(parentCompanyId, (uint)UserGroupKind.Security);
                    var securityGroupId = dirsrv.GetItemIdByName(groupsRootId, (uint)ItemType.UserGroup, 0 , 0, "Administrators");
                    administratorId = dirsrv.GetItemIdByName(securityGroupId, (uint)ItemType.User, 0, 0, "Administrator");

                    contextCache.AddContextAdministrator(parentCompanyId, administratorId);
                }

                return (int)administratorId;
            }
        }

        /// <summary>
        /// Replaces any existing cache with one holding every company row. Field&lt;uint&gt;
        /// requires the Id column to hold uint values, and a duplicate company name makes Add throw
        /// during construction.
        /// </summary>
        private void InitializeContextCache()
        {
            Console.WriteLine("Initializing Context Cache");
            var dirsrv = GetSystemClient();
            contextCache = new ContextCache();
            
            var companies = from row in dirsrv.GetCompanies().Datatable.AsEnumerable()
                            select new
                            {
                                ContextId = row.Field<uint>("Id"),
                                ContextName = row.Field<string>("Name")
                            };

            foreach (var company in companies)
            {
                Console.WriteLine("Cached : Company Id:{0}, Name:{1}", company.ContextId, company.ContextName);
                contextCache.Add(company.ContextId, company.ContextName);
            }
        }

        /// <summary>
        /// Sends the message as a LogError event under this service's server ID, then writes it and
        /// the exception to the local log.
        /// </summary>
        public void LogAndBroadcastError(string message, Exception exception)
        {
            GetSystemClient().BroadcastEvent(serverId, (uint) DbConstants.Category.TableProcess, (uint)DirectoryServer.DirSrvCDLL.EventType.LogError, message);
            VxLogger.Instance.LogError(message, exception);
        }

        /// <summary>
        /// A callback is passed rather than a value, so the interviewer field's SQL Server is
        /// looked up only if the provider factory invokes it. The returned connection is cast to
        /// SqlConnection.
        /// </summary>
        public System.Data.SqlClient.SqlConnection GetProjectConnection(UserInfoDTO userInfo, int projectId)
        {
            ProviderFactory.Instance.SetProjectContext(
                projectId, 
                () => GetSystemClient().GetInterviewerField((uint)projectId).SQLServer
            );
            return (System.Data.SqlClient.SqlConnection)ProviderFactory.Instance.GetProjectConnection(projectId);
        }

        /// <summary>
        /// Returns 0 when the directory has no such user.
        /// </summary>
        public int GetCurrentUserTimeZone(UserInfoDTO userInfo)
        {
            var user = GetSystemClient().GetUser((uint)userInfo.Id);
            if(user == null)
            {
                return 0;
            }
            return user.TimeZone;
        }

        /// <summary>
        /// Returns an empty sequence after logging in three cases: the "system" context (compared
        /// case-insensitively), an unknown context, or no material group root. Otherwise it returns
        /// user groups under that root whose custom form has the sync-users flag set to true.
        /// </summary>
        public IEnumerable<DirectoryItem> GetUserGroupsToSync(UserInfoDTO userInfo)
        {
            var sysclient = GetSystemClient();

            IEnumerable<DirectoryItem> userGroups = Enumerable.Empty<DirectoryItem>();
            
            if (userInfo.Context.Equals("system", StringComparison.OrdinalIgnoreCase)) {
                VxLogger.Instance.LogError(String.Format("Could not retrieve user group list (userInfo:{0}\\{1}). Error: 'System context used'", userInfo.Context, userInfo.UserName));

            } else {

                var contextId = GetContextId(userInfo.Context);
                if (contextId == 0)
                {
                    VxLogger.Instance.LogError(string.Format("Could not retrieve user group list (userInfo:{0}\\{1}). Error: 'contextId=0'", userInfo.Context, userInfo.UserName));
                } else {

                    // FirstOrDefault over uint gives 0 when no row exists, which is what the
                    // userRoot check below tests.
                    var userRoot = (from itemGroup in sysclient.GetGroupListItemDescByAdvanced(contextId, new uint[] { (uint)UserGroupKind.Material }, (uint)DbConstants.UserGroup.AllGroups, new uint[] { }, String.Empty, String.Empty).Datatable.AsEnumerable()
                                    select itemGroup.Field<uint>("id")).FirstOrDefault();
                    
                    if (userRoot == 0)
                    {
                        VxLogger.Instance.LogError(String.Format("Could not retrieve user group list (userInfo:{0}\\{1}). Error: 'userRoot=0'", userInfo.Context, userInfo.UserName));
                        
                    } else {

                        // Produces "<configuration name>=true", used as the advanced filter on the
                        // custom-form page.
                        string advProp = string.Format("{0}=true", Configuration.ConfigurationNames.ACUITY_SYNC_USERS.ToString());

                        // The data list is fetched now, but GetItem runs lazily for each row on
                        // every enumeration; items that come back null are dropped.
                        userGroups = (from userGroup in sysclient.GetDataListFromItemID(userRoot, (uint)DbConstants.ItemType.uUserGroup, (uint)PageType.CustomForm, advanced: advProp).Datatable.AsEnumerable()
                                    let userGroupId = userGroup.Field<uint>("Id")
                                    let @group = sysclient.GetItem(userGroupId)
                                    where @group != null
                                    select @group);
                    }
                }
            }

            return userGroups;
        }

        public EnumerableRowCollection<DataRow> GetUsers(UserInfoDTO userInfo, uint userGroupId)
        {
            // Returns rows from the first table of the dataset built for the given group.
            return UsersList.GetUsersListDataSet2(GetSystemClient(), userGroupId).Tables[0].AsEnumerable();
        }

        public void SetUserLinkedId(uint userDescriptionId, uint linkedId)
        {
            // A linkedId of 0 is ignored, and a failed StartModification skips the write without
            // logging.
            if (linkedId > 0)
            {
                DirectoryServerClient client = GetSystemClient();
                if (client.StartModification(userDescriptionId) == 0)
                {
                    try
                    {
                        client.SetStringItemPageField(userDescriptionId, (uint)PageType.User, "LinkedId", linkedId.ToString());
                    }
                    finally
                    {
                        client.StopModification(userDescriptionId);
                    }
                }
            }
        }

        public int GetQuestionnaireIdFromModuleId(int moduleId)
        {
            var settings = GetA4ModuleSettings(moduleId);

            // A null SurveyId becomes 0 and is rejected below like an unmapped one.
            var questionnaireId = settings.SurveyId.GetValueOrDefault();

            if (questionnaireId == 0)
            {
                throw new InvalidModuleException(moduleId, InvalidModuleException.InvalidReason.QuestionnaireNotMapped);
            }

            return questionnaireId;
        }
        /// <summary>
        /// Copies the deployment settings and the module's current item state from one client into
        /// a new settings object.
        /// </summary>
        public A4SModuleSettings GetA4ModuleSettings(int moduleId)
        { 
            var client = GetSystemClient();
            var deploymentInfo = new ProjectDeploymentA4S(client, (uint)moduleId);

            return new A4SModuleSettings()
            {
                SurveyId = deploymentInfo.DeploymentSettings.SurveyId,
                SynchronizeQuotas = deploymentInfo.DeploymentSettings.SynchronizeQuotas,
                SyncCaseId = deploymentInfo.DeploymentSettings.SyncCaseIds,
                QuotasSynchronizationTaskId = deploymentInfo.DeploymentSettings.QuotasSynchronizationTaskId,
                State = client.GetItemState((uint)moduleId),
                RemoveCompletedCases = deploymentInfo.DeploymentSettings.RemoveCompletedCases
            };
        }

        public void UpdateA4SModuleSurveyId(int moduleId, int surveyId)
        {
            DirectoryServerClient client = GetSystemClient();
            uint error = client.StartModification((uint)moduleId);
            // On a nonzero start code the survey ID is not written, and the code is logged.
            if (error == 0)
            {
                try
                {
                    client.SetStringItemPageField((uint)moduleId, (uint)PageType.A4Module, "SurveyId", surveyId.ToString());
                }
                finally
                {
                    client.StopModification((uint)moduleId);
                }
            }
            else
            {
                VxLogger.Instance.LogError(string.Format("Unable to update the survey id for module {0}. StartModification error{1}.", moduleId, error));
            }
        }
        
        public void UpdateA4SSynchronizationResult(int moduleId, string extractResult, string importResult)
        {
            DirectoryServerClient client = GetSystemClient();
            if(client.StartModification((uint)moduleId) == 0)
            {
                try
                {
                    // UTC time in the sortable "yyyy-MM-ddTHH:mm:ss" pattern, shared by
                    // LastSynchronization and the history entry.
                    var timestamp = DateTime.UtcNow.ToString(DateTimeFormatInfo.InvariantInfo.SortableDateTimePattern, CultureInfo.CurrentCulture);

                    client.SetStringItemPageField(
                        (uint)moduleId, (uint)PageType.A4Module, "QuestionnaireExtractResult", extractResult);
                    client.SetStringItemPageField((uint)moduleId, (uint)PageType.A4Module, "QuestionnaireImportResult", importResult);
                    client.SetStringItemPageField((uint)moduleId, (uint)PageType.A4Module, "LastSynchronization", timestamp);

                    var properties = client.GetItemPageProperties((uint)moduleId, (uint)PageType.A4Module) as SortedListEx;
                    var syncHistoryJSON = (string)(properties["SyncHistoryJSON"] ?? string.Empty);
                    // A null result from deserialization becomes an empty list, which is then
                    // given one blank entry.
                    var syncHistory = JsonConvert.DeserializeObject<List<SyncItemHistory>>(syncHistoryJSON) ?? new List<SyncItemHistory>();
                    if(syncHistory.Count == 0)
                    {
                        syncHistory.Add(new SyncItemHistory());
                    }
                    // The last history entry is overwritten in place, not appended to, so the
                    // history keeps one entry per sync only if another step adds entries.
                    var lastItem = syncHistory.Last();
                    lastItem.ExtractResult = extractResult;
                    lastItem.ImportResult = importResult;
                    lastItem.Date = timestamp;

                    client.SetStringItemPageField(
                        (uint)moduleId
                        , (uint)PageType.A4Module
                        , "SyncHistoryJSON"
                        , JsonConvert.SerializeObject(syncHistory));
                }
                finally
                {
                    client.StopModification((uint)moduleId);
                }
            }
        }

        /// <summary>
        /// Goes through Current, so Initialize must have run before this is called.
        /// </summary>
        public IEnumerable<int> GetItemListByTypeDef(UserInfoDTO userInfo, IDirectoryServerTypeDefinition typeDef)
        {
            // Avoid connection pool exhaustion by re-using a single connection per call
            return GetItemListByTypeDef(userInfo, Current.GetSystemClient(), typeDef); 
        }

        private IEnumerable<int> GetItemListByTypeDef(UserInfoDTO userInfo, DirectoryServerClient dirsrv, IDirectoryServerTypeDefinition typeDef)
        {
            // A BaseItemId of 0 means the caller's company context is the base. The list is
            // fetched here, while the uint-to-int conversion runs on each enumeration.
            var rows = from row in dirsrv.GetDataListFromItemID(typeDef.BaseItemId == 0 ? GetContextId(userInfo.Context) : typeDef.BaseItemId,
                                            (uint)typeDef.ItemType,
                                            (uint)typeDef.PageKind,
                                            true,
                                            (uint)typeDef.PageType,
                                            typeDef.Name,
                                            typeDef.Active).Table.AsEnumerable()
                       select (int)row.Field<uint>("Id");
            return rows;
        }

        private int GetItemIdByName(UserInfoDTO userInfo, DirectoryServerClient dirsrv, IDirectoryServerTypeDefinition typeDef)
        {
            // Uses the same base fallback as GetItemListByTypeDef; the second GetContextId call
            // for the log line is normally answered from the cache.
            var id = dirsrv.GetItemIdByName(typeDef.BaseItemId == 0 ? GetContextId(userInfo.Context) : typeDef.BaseItemId,
                                    (uint)typeDef.ItemType,
                                    (uint)typeDef.PageKind,
                                    (uint)typeDef.PageType,
                                    typeDef.Name);
            Console.WriteLine("GetItemIdByName>BaseItemId:{0},ItemType:{1},PageKind:{2},PageType:{3},Name:{4}; Return Id:{5}", typeDef.BaseItemId == 0 ? GetContextId(userInfo.Context) : typeDef.BaseItemId,
                                    (uint)typeDef.ItemType,
                                    (uint)typeDef.PageKind,
                                    (uint)typeDef.PageType,
                                    typeDef.Name,id);

            return (int)id;
        }

        public int GetProjectId(UserInfoDTO userInfo, int moduleId)
        {
            // A module's parent item is treated as its project.
            return (int)GetSystemClient().GetItemParentId((uint)moduleId);
        }

        public void StopModule(int moduleId)
        {
            // Stopping a module means setting its item state to Deleted.
            GetSystemClient().SetItemState((uint)moduleId, DirectoryServer.DirSrvCDLL.ItemState.Deleted);
        }

        public int GetProjectContainer(int projectId)
        {
            var dirsrv = GetSystemClient();
            return GetProjectContainerRecursive(dirsrv, projectId);
        }

        /// <summary>
        /// Walks up parent IDs until it reaches an item with the Project kind or an item whose ID
        /// is 0, and returns the ID requested at that step. For example, module 30 with parent
        /// project 20 gives 20.
        /// </summary>
        private int GetProjectContainerRecursive(DirectoryServerClient dirsrv, int itemId)
        {
            var item = dirsrv.GetItem((uint)itemId);
            if (!item.HasKind((uint)PageType.Project) && item.ID != 0)
            {
                return GetProjectContainerRecursive(dirsrv, (int)item.ParentID);
            }
            else
            {
                return itemId;
            }
        }

        /// <summary>
        /// Only Context is filled, taken from the cache or the directory server by company ID.
        /// </summary>
        private UserInfoDTO CreateUserInfoForUnknownUser(uint companyId)
        {
            return new UserInfoDTO()
            {
                Context = GetContextName(companyId),
            };
        }
    }

    public class DirectoryServerObjects
    {
    }

    public class Context
    {
        public uint Id { get; set; }
        public string Name { get; set; }
    }
}
