/*
 * Carries users, groups, surveys, quotas, respondents, panel points and dataset files between the
 * local directory server and a remote REST service, using HttpWebRequest and Newtonsoft.Json.
 * Every request is built by CreateAPIRequest, which joins the configured service URL to a relative
 * path and sets the authorization header, JSON content type and a timeout taken from
 * ConfigService. Any body must then be written by AddRequestContent (JSON) or
 * AddFileRequestContent (raw bytes or CSV) before the response is fetched. The response is then
 * read through GetResponseContent, through ExecuteRequest or inline. Methods handle failures
 * differently: some log and continue, some turn a 404 into null, 0 or InvalidModuleException, and
 * others let WebException propagate. Per-module values such as survey id, sync case id, quota
 * setting and state are read from and written back through DirectoryServerFacade.Current.
 */
namespace Torrira.Service.IntegrationService.Proxies
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using Torrira.Business;
    using Torrira.Business.Acuity;
    using Torrira.Business.Acuity.DTO;
    using Torrira.Business.Enums;
    using Torrira.Common.Logging;
    using Torrira.Common.Sql;
    using Torrira.Service.IntegrationService.Data;
    using Torrira.Service.IntegrationService.Proxies.Acuity4DTO;
    using Torrira.Service.IntegrationService.Tasks;

    using Newtonsoft.Json;

    /// <summary>
    /// Implements IProxy for the Acuity4 proxy type and keeps no state beyond its configuration, so
    /// each method builds and sends its own fresh request.
    /// </summary>
    public class Acuity4Proxy : IProxy
    {
        /// <summary>
        /// Member names are sent verbatim as the HTTP verb through ToString in CreateAPIRequest, so
        /// they must keep the exact uppercase spelling of GET, POST, PUT and DELETE.
        /// </summary>
        private enum HttpRequestMethod
        {
            GET,
            POST,
            PUT,
            DELETE
        }

        /// <summary>
        /// Supplies ServiceUrl, the base of every request URL, and APIKey, the authorization value
        /// used by every request.
        /// </summary>
        private Acuity4ProxyConfiguration configuration;
        public Acuity4Proxy(Acuity4ProxyConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public ProxyType Type { get { return ProxyType.Acuity4; } }

        /// <summary>
        /// Overload that authorizes with configuration.APIKey; the user sync methods call the other
        /// overload but pass the same key explicitly.
        /// </summary>
        private HttpWebRequest CreateAPIRequest(string url, HttpRequestMethod method, bool longRequest = false)
        {
            return CreateAPIRequest(url, method, configuration.APIKey, longRequest);
        }

        /// <summary>
        /// Builds the request without sending it. The URL is ServiceUrl, a slash and the relative
        /// path, so "survey/7" becomes "{ServiceUrl}/survey/7", and the Authorization header is
        /// "Client " followed by the key. ContentLength starts at 0 so bodiless PUT and DELETE
        /// calls send an empty body; the Add*Content helpers overwrite it when a body is written.
        /// </summary>
        private HttpWebRequest CreateAPIRequest(string url, HttpRequestMethod method, string authorization, bool longRequest = false)
        {
            var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", configuration.ServiceUrl, url));
            request.UserAgent = "A4S Client";
            request.ContentType = "application/json; charset=utf-8";
            request.Headers["Authorization"] = "Client " + authorization;
            request.Method = method.ToString();
            request.ContentLength = 0;
            // Timeouts are configured in seconds and turned into milliseconds: the long default of
            // 108000 s gives 108,000,000 ms and the normal default of 100 s gives 100,000 ms, both
            // inside int range. The long form is used for questionnaire and translation imports,
            // quota pushes and respondent batch uploads.
            if (longRequest)
            {
                request.Timeout = (int)new TimeSpan(0, 0, ConfigService.Instance.GetInt("longHTTPTimeout", 108000)).TotalMilliseconds;
            }
            else
            {
                request.Timeout = (int)new TimeSpan(0, 0, ConfigService.Instance.GetInt("defaultHTTPTimeout", 100)).TotalMilliseconds;
            }
            return request;
        }

        /// <summary>
        /// Sends the request and returns the response, which the caller must close or dispose.
        /// HttpWebRequest raises WebException for 4xx and 5xx statuses, so the StatusCode checks in
        /// callers only ever see success codes.
        /// </summary>
        private HttpWebResponse GetResponses(HttpWebRequest request)
        {
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// Returns the body text only for 200 OK; another success status such as 204 yields null,
        /// which callers map to null or an empty result. The finally closes the response even when
        /// reading fails.
        /// </summary>
        private string GetResponseContent(HttpWebResponse response)
        {
            string content = null;
            try
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var responseStream = response.GetResponseStream();
                    var reader = new StreamReader(responseStream);
                    content = reader.ReadToEnd();
                    reader.Close();
                    responseStream.Close();
                }
            }
            finally
            {
                response.Close();
            }
            return content;
        }

        /// <summary>
        /// Serializes data to JSON and writes it as the body. ContentLength is the UTF-8 byte
        /// count, not the character count, so "é" counts as 2, and it must be set before
        /// GetRequestStream, after which the length can no longer be changed. The StreamWriter's
        /// default encoding is UTF-8 without a byte-order mark, so the bytes written match that
        /// count.
        /// </summary>
        private void AddRequestContent(HttpWebRequest request, object data)
        {
            var content = JsonConvert.SerializeObject(data);
            request.ContentLength = Encoding.UTF8.GetByteCount(content);
            using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
            {
                writer.Write(content);
                writer.Close();
            }
        }

        /// <summary>
        /// Writes raw bytes as the body; with null data nothing is written and ContentLength stays
        /// at the 0 set by CreateAPIRequest.
        /// </summary>
        private void AddFileRequestContent(HttpWebRequest request, byte[] data)
        {
            if (data != null)
            {
                request.ContentLength = data.Length;
                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                    requestStream.Close();
                }
            }
        }

        /// <summary>
        /// Renders the table as CSV into memory first so its exact byte length is known before the
        /// request stream is opened.
        /// </summary>
        private void AddFileRequestContent(HttpWebRequest request, DataTable data)
        {
            if (data != null)
            {
                var stream = new MemoryStream();
                // UTF8Encoding(false) omits the byte-order mark, so stream.Length equals the bytes
                // the request writer later sends, because that writer also encodes UTF-8 without a
                // mark.
                var encoding = new UTF8Encoding(false);
                var writer = new StreamWriter(stream, encoding);
                data.GenerateCSV(writer, true);
                // Flush moves the writer's buffered characters into the MemoryStream; without it
                // stream.Length and ToArray would miss the tail of the CSV.
                writer.Flush();
                var content = encoding.GetString(stream.ToArray());
                request.ContentLength = stream.Length;
                stream.Flush();
                using (var requestStream = new StreamWriter(request.GetRequestStream()))
                {
                    requestStream.Write(content);
                    requestStream.Close();
                }
                request.Headers.Add("ContentType", "text/csv");
                request.Headers.Add("ContentDisposition", "attachment");
            }
        }

        /// <summary>
        /// Used when only success matters: the response is closed at once and its status returned,
        /// while error statuses surface as WebException from GetResponse.
        /// </summary>
        private HttpStatusCode ExecuteRequest(HttpWebRequest request)
        {
            var response = (HttpWebResponse)request.GetResponse();
            response.Close();
            return response.StatusCode;
        }

        public IDirectoryServerTypeDefinition GetModuleDefinition()
        {
            return new A4SModuleTypeDefinition();
        }

        /// <summary>
        /// Replaces projectId with its container from GetProjectContainer, then returns the first
        /// A4S module item under that base, or 0 when there is none.
        /// </summary>
        public int GetModuleId(int projectId)
        {
            projectId = DirectoryServerFacade.Current.GetProjectContainer(projectId);
            return DirectoryServerFacade.Current.GetItemListByTypeDef(null, new A4SModuleTypeDefinition { BaseItemId = (uint)projectId }).FirstOrDefault();
        }

        /// <summary>
        /// Iterator: nothing is sent until the caller enumerates, and each user is posted only when
        /// the enumeration reaches it. A 201 Created response stores the remote id in
        /// user.LinkedId. On a WebException the error is logged and LinkedId stays as it was, so
        /// one failing user does not stop the rest.
        /// </summary>
        public IEnumerable<int> CreateUsers(IEnumerable<IUser> users)
        {
            var converter = new Acuity4ObjectConverter(0);
            var auth = configuration.APIKey;
            foreach (var user in users)
            {
                VxLogger.Instance.LogMessage("Creating user {0}", user.Username);
                var request = CreateAPIRequest("users/user/0", HttpRequestMethod.POST, auth);
                AddRequestContent(request, converter.ConvertToCCUser(user));
                try
                {
                    using (var response = GetResponses(request))
                    {
                        if (response.StatusCode == HttpStatusCode.Created)
                        {
                            using (var sr = new StreamReader(response.GetResponseStream()))
                            {
                                var result = JsonConvert.DeserializeObject<UserResult>(sr.ReadToEnd());
                                user.LinkedId = result.UserId;
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    VxLogger.Instance.LogError(string.Format("Could not sync user (id:{0}, username:{1}). Error: {2}", user.Id, user.Username, ex.Message), ex);
                }
                // Yielded after failures too, so the caller receives one value per input user, in
                // input order.
                yield return user.LinkedId;
            }
        }

        /// <summary>
        /// Runs eagerly, sending one PUT per user to the same path used for creation. A 404 that
        /// arrives as WebException resets user.LinkedId to 0, which tells the caller the remote
        /// link is gone. Every error is logged and the loop continues. The method returns false
        /// whatever happens, so results show only through the logs and LinkedId.
        /// </summary>
        public bool UpdateUsers(IEnumerable<IUser> users)
        {
            var auth = configuration.APIKey;
            var converter = new Acuity4ObjectConverter(0);
            foreach (var user in users)
            {
                VxLogger.Instance.LogMessage("Updating user {0}", user.Username);
                var request = CreateAPIRequest("users/user/0", HttpRequestMethod.PUT, auth);
                AddRequestContent(request, converter.ConvertToCCUser(user));
                try
                {
                    using (var response = GetResponses(request))
                    {
                        if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            VxLogger.Instance.LogError(string.Format("Could not sync user (id:{0}, username:{1}). The user was not found.", user.Id, user.Username), null);
                        }
                    }
                }
                catch (WebException ex)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                    {
                        user.LinkedId = 0;
                    }

                    VxLogger.Instance.LogError(string.Format("Could not sync user (id:{0}, username:{1}). Error: {2}", user.Id, user.Username, ex.Message), ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only for 200 OK. A 404 means the user is already absent and is not logged.
        /// A WebException with any other status is logged, and one without a response, such as a
        /// timeout, ends without a log entry. All of these return false.
        /// </summary>
        public bool DeleteUser(int linkedUserId)
        {
            VxLogger.Instance.LogMessage("Deleting user {0}", linkedUserId);
            var request = CreateAPIRequest(string.Format("system/integration/DeleteUser/?userId={0}", linkedUserId), HttpRequestMethod.DELETE);
            try
            {
                using (var response = GetResponses(request))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                // Ignore exception about missing user (HttpWebResponse.StatusCode == HttpStatusCode.NotFound)
                if (ex.Response != null && (ex.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                {
                    VxLogger.Instance.LogError(string.Format("Unable to delete user (id:{0})", linkedUserId), ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a result with GroupId 0 when the POST fails or answers with anything other than
        /// 201 Created, so callers test the id instead of catching exceptions.
        /// </summary>
        public IUserGroup CreateGroup(string groupName)
        {
            var result = new UserGroupResult { GroupId = 0 };
            var request = CreateAPIRequest("users/user/group", HttpRequestMethod.POST);
            AddRequestContent(request, new UserGroup
            {
                Name = groupName,
            });
            try
            {
                using (var response = GetResponses(request))
                {
                    if (response.StatusCode == HttpStatusCode.Created)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            result = JsonConvert.DeserializeObject<UserGroupResult>(reader.ReadToEnd());
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                VxLogger.Instance.LogError(string.Format("unable to create group named '{0}'.", groupName), ex);
            }
            return result;
        }

        /// <summary>
        /// Three outcomes: the group found on 200, a GroupId 0 placeholder on 404, and null for
        /// another success status; any other WebException is rethrown.
        /// </summary>
        public IUserGroup GetGroup(string groupName)
        {
            var request = CreateAPIRequest(string.Format("users/user/group/?groupName={0}", groupName), HttpRequestMethod.GET);
            try
            {
                using (var response = GetResponses(request))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            return JsonConvert.DeserializeObject<UserGroupResult>(reader.ReadToEnd());
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null && (ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                {
                    return new UserGroupResult() { GroupId = 0 };
                }
                throw;
            }
            return null;
        }

        /// <summary>
        /// An empty id array sends nothing; otherwise the ids go as a JSON array body and any
        /// failure propagates as WebException.
        /// </summary>
        public void LinkUsersToGroup(int groupId, int[] userIds)
        {
            if (userIds.Length > 0)
            {
                var request = CreateAPIRequest(string.Format("users/group/{0}/users", groupId), HttpRequestMethod.POST);
                AddRequestContent(request, userIds);
                GetResponses(request).Close();
            }
        }

        /// <summary>
        /// A missing user (404) returns null, as does a success status other than 200; other errors
        /// are rethrown.
        /// </summary>
        public IUser GetUser(string userName)
        {
            var request = CreateAPIRequest(string.Format("users/user?userName={0}", userName), HttpRequestMethod.GET);
            try
            {
                using (var response = GetResponses(request))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            return JsonConvert.DeserializeObject<User>(reader.ReadToEnd());
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null && (ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                throw;
            }
            return null;
        }

        /// <summary>
        /// Sends the settings object as the JSON body; failures are not caught here.
        /// </summary>
        public void UpdateAuthenticationSettings(IAuthenticationSettings settings)
        {
            var request = CreateAPIRequest("system/integration/authenticationsettings/", HttpRequestMethod.PUT);
            AddRequestContent(request, settings);
            ExecuteRequest(request);
        }

        /// <summary>
        /// GetUserFolders, GetUserSurveys and GetSurvey share one shape: a GET, the body read
        /// through GetResponseContent, then deserialized, with null when the body was null.
        /// WebException is not caught.
        /// </summary>
        public UserFoldersResult GetUserFolders()
        {
            var request = CreateAPIRequest("users/user/folders/", HttpRequestMethod.GET);
            var content = GetResponseContent((HttpWebResponse)request.GetResponse());

            return content == null ? null : JsonConvert.DeserializeObject<UserFoldersResult>(content);
        }

        public UserSurveysResult GetUserSurveys()
        {
            var request = CreateAPIRequest("users/user/surveys/", HttpRequestMethod.GET);
            var content = GetResponseContent((HttpWebResponse)request.GetResponse());

            return content == null ? null : JsonConvert.DeserializeObject<UserSurveysResult>(content);
        }

        public SurveyActionDTO GetSurvey(int surveyId)
        {
            var url = string.Format("survey/{0}", surveyId);
            var request = CreateAPIRequest(url, HttpRequestMethod.GET);
            var content = GetResponseContent((HttpWebResponse)request.GetResponse());

            return content == null ? null : JsonConvert.DeserializeObject<SurveyActionDTO>(content);
        }

        /// <summary>
        /// Creation, quota setup and module update run in that order. The new survey id is read
        /// from the last path segment of the Location header, so ".../survey/42" gives 42. Quota
        /// sync is switched on only when the module setting is exactly true, not null, and the id
        /// is then stored on the module. A Location header that is missing or ends in a non-number
        /// leaves the module unchanged.
        /// </summary>
        public void CreateSurvey(UserInfoDTO userInfo, int moduleId, ISurvey survey)
        {
            VxLogger.Instance.LogMessage("Creating survey {0} for module id:{1}", survey.Name, moduleId);

            var request = CreateAPIRequest("survey/create", HttpRequestMethod.POST);
            AddRequestContent(request, survey);

            // The POST sits outside the try, so a failed creation propagates to the caller. A
            // WebException from the quota update is logged and broadcast, and the survey id is
            // then not stored on the module. The finally closes the response in every case.
            var response = GetResponses(request);
            try
            {
                var settings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);
                var location = response.Headers["Location"];
                if (!string.IsNullOrWhiteSpace(location))
                {
                    var surveyId = 0;
                    if (int.TryParse(location.Substring(location.LastIndexOf(@"/") + 1), out surveyId))
                    {
                        if (settings.SynchronizeQuotas == true)
                        {
                            UpdateQuotaSettings(surveyId, new QuotaSettingsDTO { Synchronize = true });
                        }
                        DirectoryServerFacade.Current.UpdateA4SModuleSurveyId(moduleId, surveyId);
                    }
                }
            }
            catch (WebException ex)
            {
                DirectoryServerFacade.Current.LogAndBroadcastError(string.Format("unable to create survey named '{0}'.", survey.Name), ex);
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>
        /// The body replaces the survey at survey/{id}; the response is closed unread and errors
        /// propagate.
        /// </summary>
        public void UpdateSurvey(int surveyId, ISurvey survey)
        {
            VxLogger.Instance.LogMessage("Updating survey {0} ", surveyId);
            var url = string.Format("survey/{0}", surveyId);
            var request = CreateAPIRequest(url, HttpRequestMethod.PUT);
            AddRequestContent(request, survey);
            GetResponses(request).Close();
        }

        /// <summary>
        /// DeleteSurvey, DeploySurvey, StartSurvey and StopSurvey each send one bodiless request
        /// through ExecuteRequest and let any WebException reach the caller.
        /// </summary>
        public void DeleteSurvey(int surveyId)
        {
            VxLogger.Instance.LogMessage("Deleting survey {0} ", surveyId);
            var url = string.Format("survey/{0}", surveyId);
            var request = CreateAPIRequest(url, HttpRequestMethod.DELETE);
            ExecuteRequest(request);
        }

        public void DeploySurvey(int surveyId)
        {
            VxLogger.Instance.LogMessage("Deploying survey {0} ", surveyId);
            var url = string.Format("survey/deploy/{0}", surveyId);
            var request = CreateAPIRequest(url, HttpRequestMethod.PUT);
            ExecuteRequest(request);
        }

        public void StartSurvey(int surveyId)
        {
            var url = string.Format("survey/start/{0}", surveyId);
            var request = CreateAPIRequest(url, HttpRequestMethod.PUT);
            ExecuteRequest(request);
        }

        public void StopSurvey(int surveyId)
        {
            var url = string.Format("survey/stop/{0}", surveyId);
            var request = CreateAPIRequest(url, HttpRequestMethod.PUT);
            ExecuteRequest(request);
        }

        /// <summary>
        /// Posts the questionnaire table as CSV with the long timeout; importType is placed in the
        /// query string through its ToString. The import counts are packed into one string, so 3
        /// blocks, 20 questions, 5 logics and 2 actions give
        /// "##InlineTexts_ImportQuestionnaireSuccess##:3,20,5,2". That string is stored on the
        /// module together with extractResult. A WebException while storing it is logged and
        /// broadcast, and the appended questions from the import are still returned.
        /// </summary>
        public IEnumerable<string> SynchronizeSurvey(UserInfoDTO userInfo, int moduleId, int surveyId, DataTable survey, string extractResult, ImportQuestionnaireOptions importType)
        {
            VxLogger.Instance.LogMessage("Synchronizing questionnaire for survey {0} from module {1}", surveyId, moduleId);
            var request = CreateAPIRequest(string.Format("survey/import/questionnaire/{0}?importType={1}", surveyId, importType), HttpRequestMethod.POST, true);
            AddFileRequestContent(request, survey);
            var content = GetResponseContent((HttpWebResponse)request.GetResponse());
            var results = content != null ? JsonConvert.DeserializeObject<SurveyImportResult>(content) : null;

            var settings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);

            try
            {
                var resultFormattedString = string.Format("##InlineTexts_ImportQuestionnaireSuccess##:{0},{1},{2},{3}",
                                results.ImportedBlocks,
                                results.ImportedQuestions,
                                results.ImportedLogics,
                                results.ImportedActions);
                DirectoryServerFacade.Current.UpdateA4SSynchronizationResult(moduleId, extractResult, resultFormattedString);
            }
            catch (WebException ex)
            {
                DirectoryServerFacade.Current.LogAndBroadcastError(string.Format("unable to synchronize survey id '{0}'.", surveyId), ex);
            }
            return results.AppendedQuestions;
        }

        /// <summary>
        /// An empty table sends nothing. Languages are joined with commas, so "en" and "fr" become
        /// languages=en,fr. Existing translations are always overwritten. The upload uses the long
        /// timeout and errors propagate.
        /// </summary>
        public void SynchronizeTranslations(UserInfoDTO userInfo, int moduleId, int surveyId, DataTable translations, IEnumerable<string> languages)
        {
            if (translations.Rows.Count > 0)
            {
                var request = CreateAPIRequest(string.Format("survey/import/translation/{0}?languages={1}&overwriteTranslations=true",
                    surveyId, string.Join(",", languages)), HttpRequestMethod.POST, true);
                AddFileRequestContent(request, translations);
                var content = GetResponseContent((HttpWebResponse)request.GetResponse());
                if (content != null)
                {
                    var result = JsonConvert.DeserializeObject<SurveyTranslateResult>(content);
                }
            }
        }

        /// <summary>
        /// Does nothing when the module has no settings or its SurveyId is null or not positive,
        /// since a lifted comparison with null is false. Failures are logged and broadcast rather
        /// than thrown.
        /// </summary>
        public void UpdateQuotasSynchronization(int moduleId, bool synchronize)
        {
            var settings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);
            if (settings != null)
            {
                if (settings.SurveyId > 0)
                {
                    try
                    {
                        UpdateQuotaSettings(settings.SurveyId.Value, new QuotaSettingsDTO
                        {
                            Synchronize = synchronize
                        });
                    }
                    catch (WebException ex)
                    {
                        DirectoryServerFacade.Current.LogAndBroadcastError(string.Format("unable to update quotas settings for module id '{0}'.", moduleId), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Skipped for a null or empty quota list and for modules without a positive SurveyId. The
        /// caller's settings object is overwritten so that Synchronize mirrors the module's
        /// SynchronizeQuotas, with null treated as false, and the settings are always sent. The
        /// quotas themselves are pushed only when that flag is on and the module is deployed.
        /// </summary>
        public void SynchronizeQuotas(int moduleId, IQuotaSettings settings, IEnumerable<IQuota> quotas)
        {
            if (quotas != null && quotas.Count() > 0)
            {
                var a4SSettings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);
                if (a4SSettings.SurveyId > 0)
                {
                    try
                    {

                        // Update synchronization setting
                        settings.Synchronize = a4SSettings.SynchronizeQuotas == true ? true : false;
                        UpdateQuotaSettings(a4SSettings.SurveyId.Value, settings);

                        // Push quotas
                        if (settings.Synchronize == true && a4SSettings.State == DirectoryServer.DirSrvCDLL.ItemState.enmDeployed)
                        {
                            var request = CreateAPIRequest(string.Format("quotas/{0}", a4SSettings.SurveyId), HttpRequestMethod.PUT, true);
                            AddRequestContent(request, quotas);
                            ExecuteRequest(request);
                        }
                    }
                    catch (WebException ex)
                    {
                        DirectoryServerFacade.Current.LogAndBroadcastError(string.Format("unable to synchronize quotas for module id '{0}'.", moduleId), ex);
                        // Logged and broadcast first; a 404 is then turned into
                        // InvalidModuleException marking the survey as missing, while any other
                        // WebException ends here.
                        if (ex.Response != null && (ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                        {
                            throw new InvalidModuleException(moduleId, InvalidModuleException.InvalidReason.SurveyNotFound);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by CreateSurvey, UpdateQuotasSynchronization and SynchronizeQuotas; errors
        /// propagate to them, where each handles them in its own way.
        /// </summary>
        private void UpdateQuotaSettings(int surveyId, IQuotaSettings settings)
        {
            var request = CreateAPIRequest(string.Format("quotas/settings/{0}", surveyId), HttpRequestMethod.PUT);
            AddRequestContent(request, settings);
            ExecuteRequest(request);
        }

        /// <summary>
        /// Survey and sync case ids default to 0 when the module has none. lastSyncDate goes out in
        /// the invariant sortable pattern yyyy-MM-ddTHH:mm:ss, with no fractions or offset. A 404
        /// becomes InvalidModuleException, other errors are rethrown, and a success status other
        /// than 200 returns null.
        /// </summary>
        public RespondentBatchResult UploadRespondents(int projectId, int moduleId, IRespondent[] respondents, DateTime lastSyncDate)
        {
            var settings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);
            var surveyId = settings.SurveyId.GetValueOrDefault();
            var syncCaseId = settings.SyncCaseId.GetValueOrDefault();

            VxLogger.Instance.LogMessage("Uploading {0} respondents from module {1} of project {2} to survey {3}. Respondents: [{4}]",
                respondents.Count(),
                moduleId,
                projectId,
                surveyId,
                string.Join(",", respondents.Select(r => r.ExternalId)));

            var request = CreateAPIRequest(string.Format("system/integration/batchprocess/{0}?syncCaseIds={1}&modifiedDate={2}",
                surveyId, syncCaseId, lastSyncDate.ToString("s", CultureInfo.InvariantCulture)), HttpRequestMethod.POST, true);

            var converter = new Acuity4ObjectConverter(projectId);

            AddRequestContent(request, converter.ConvertRespondents(respondents));
            try
            {
                using (var response = GetResponses(request))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            return JsonConvert.DeserializeObject<RespondentBatchResult>(reader.ReadToEnd());
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null && (ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                {
                    throw new InvalidModuleException(moduleId, InvalidModuleException.InvalidReason.SurveyNotFound);
                }
                throw;
            }
            return null;
        }

        /// <summary>
        /// The path uses the questionnaire id from GetQuestionnaireIdFromModuleId rather than the
        /// module's SurveyId. lastSyncDate is sent in round-trip form "o", which keeps fractional
        /// seconds, and top caps how many ids come back. A 404 becomes InvalidModuleException.
        /// </summary>
        public IEnumerable<int> GetModifiedRespondentIds(int moduleId, DateTime lastSyncDate, int top, out DateTime latestModifiedDate)
        {
            var questionnaireId = DirectoryServerFacade.Current.GetQuestionnaireIdFromModuleId(moduleId);
            var request = CreateAPIRequest(string.Format("system/integration/getids/{0}/?date={1}&top={2}",
                questionnaireId, lastSyncDate.ToString("o", CultureInfo.InvariantCulture), top), HttpRequestMethod.GET);
            try
            {
                using (var response = GetResponses(request))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            var result = JsonConvert.DeserializeObject<RespondentIdsResult>(reader.ReadToEnd());
                            // Falls back to lastSyncDate when the server sends no latest date, so
                            // the caller keeps its previous mark instead of receiving an empty
                            // value.
                            latestModifiedDate = result.LastestModifiedDateTime ?? lastSyncDate;
                            return result.RespondentIds;
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null && (ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                {
                    throw new InvalidModuleException(moduleId, InvalidModuleException.InvalidReason.SurveyNotFound);
                }
                throw;
            }
            // An out parameter must be assigned on every return path, so a success status other
            // than 200 gives DateTime.MinValue and no ids.
            latestModifiedDate = DateTime.MinValue;
            return Enumerable.Empty<int>();
        }

        /// <summary>
        /// Posts the requested ids with lastSyncDate and reads the respondents back, passing the
        /// three custom converters to Json.NET. The result is turned into local respondents by a
        /// converter bound to projectId. Errors propagate unchanged, and a success status other
        /// than 200 gives an empty sequence.
        /// </summary>
        public IEnumerable<IRespondent> GetRespondents(int projectId, int moduleId, int[] respondentIdsToSync, DateTime lastSyncDate)
        {
            var settings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);
            var surveyId = (settings.SurveyId.GetValueOrDefault());
            var request = CreateAPIRequest(string.Format("system/integration/getrespondents/{0}/", surveyId), HttpRequestMethod.POST);
            AddRequestContent(request, new RespondentBatch { Ids = respondentIdsToSync, DateTime = lastSyncDate });
            try
            {
                using (var response = GetResponses(request))
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            var converter = new Acuity4ObjectConverter(projectId);
                            var respondentsJson = reader.ReadToEnd();
                            var result = JsonConvert.DeserializeObject<RespondentResult>(respondentsJson, new AnswerConverter(), new MatrixConverter(), new MentionConverter());
                            var ccRespondents = converter.ConvertToCCRespondents(result.Respondents);
                            return ccRespondents;
                        }
                    }
                }
            }
            catch (WebException)
            {
                throw;
            }
            return Enumerable.Empty<IRespondent>();
        }

        /// <summary>
        /// Each link pairs the respondent's ExternalId, parsed as the remote int id, with its local
        /// Id. The Select is lazy, so int.Parse runs during serialization in AddRequestContent, and
        /// a non-numeric ExternalId throws FormatException before the request stream is opened.
        /// respondents is enumerated twice, once for the log count and once for the body.
        /// </summary>
        public void LinkRespondents(int projectId, int moduleId, IEnumerable<IRespondent> respondents)
        {
            var settings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);
            var surveyId = (settings.SurveyId.GetValueOrDefault());
            VxLogger.Instance.LogMessage("Linking {0} respondents from module {1} to survey {2}", respondents.Count(), moduleId, surveyId);
            var request = CreateAPIRequest(string.Format("system/integration/LinkRespondentToCommandCenter/{0}/", surveyId), HttpRequestMethod.POST);
            AddRequestContent(request, respondents.Select(respondent => new RespondentLink { Id = int.Parse(respondent.ExternalId), ExternalId = respondent.Id }));
            ExecuteRequest(request);
        }

        /// <summary>
        /// Returns the boolean the server sends on 200 and false for another success status;
        /// errors, including 404, propagate.
        /// </summary>
        public bool DeleteUntouchedRespondent(int moduleId, int respondentId)
        {
            VxLogger.Instance.LogMessage("Deleting untouched respondent {0} for module {1}", respondentId, moduleId);
            var settings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);
            var surveyId = settings.SurveyId.GetValueOrDefault();
            var request = CreateAPIRequest(string.Format("system/integration/DeleteUntouchedRespondent/{0}?respondentId={1}",
                                   surveyId, respondentId), HttpRequestMethod.DELETE);
            using (var response = GetResponses(request))
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        return JsonConvert.DeserializeObject<bool>(reader.ReadToEnd());
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only for 200 OK; error statuses propagate as WebException rather than returning
        /// false.
        /// </summary>
        public bool DeleteRespondent(int moduleId, int respondentId)
        {
            VxLogger.Instance.LogMessage("Deleting respondent {0} for module {1}", respondentId, moduleId);
            var settings = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId);
            var surveyId = settings.SurveyId.GetValueOrDefault();
            var request = CreateAPIRequest(string.Format("respondent/answer/{0}?respondentId={1}",
                                   surveyId, respondentId), HttpRequestMethod.DELETE);
            using (var response = GetResponses(request))
            {
                return response.StatusCode == HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// The body is an anonymous object, so its lowercase property names become the JSON field
        /// names, while the panelist id travels in the query string. The response is closed unread
        /// and errors propagate.
        /// </summary>
        public void GivePanelistReward(int panelistId, PointsSource source, int sourceId,
            PointsOperation operation, int points, string message)
        {
            VxLogger.Instance.LogMessage("Panelist reward operation {0} for panelist{1} from {2}. points:{3} message: {4}", operation.ToString(), panelistId, sourceId, points, message);
            var request = CreateAPIRequest("panel/panelist/points?panelistId=" + panelistId.ToString(), HttpRequestMethod.POST);
            AddRequestContent(request, new
            {
                source = source,
                sourceId = sourceId,
                operation = operation,
                points = points,
                message = message

            });
            GetResponses(request).Close();
        }

        /// <summary>
        /// Uploads the file bytes as the raw body, or no body if fileBytes is null, and returns the
        /// int the server sends on 200.
        /// </summary>
        public int UpdateMarkeSightDataSet(int projectId, string projectName, string projectFolderPath, string filename, byte[] fileBytes, MarketSightExtractionType type)
        {
            VxLogger.Instance.LogMessage(string.Format("Create marketsight dataset for project {0} - id {1}", projectName, projectId));
            var request = CreateAPIRequest(string.Format("marketsight/dataset?projectId={0}&projectName={1}&projectFolderPath={2}&fileName={3}&type={4}",
                projectId, projectName, projectFolderPath, filename, type), HttpRequestMethod.POST);
            AddFileRequestContent(request, fileBytes);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        return JsonConvert.DeserializeObject<int>(reader.ReadToEnd());
                    }
                }
                // A success status other than 200 is turned into a WebException carrying the
                // response, so every failure reaches the caller as the same exception type.
                throw new WebException(string.Format("Response status code does not indicate success: {0}.", response.StatusCode), null, WebExceptionStatus.Success, response);
            }
        }

        /// <summary>
        /// A success status other than 200 yields an empty sequence rather than null.
        /// </summary>
        public IEnumerable<int> GetMarketSightDataSetRespondents(int projectId)
        {
            var request = CreateAPIRequest(string.Format("marketsight/dataset/respondents?projectId={0}", projectId), HttpRequestMethod.GET);
            var content = GetResponseContent((HttpWebResponse)request.GetResponse());

            return content == null ? Enumerable.Empty<int>() : JsonConvert.DeserializeObject<IEnumerable<int>>(content);
        }

        /// <summary>
        /// Posts the ids as a JSON array for the given extraction; the response is closed unread
        /// and errors propagate.
        /// </summary>
        public void AddDatasetExtractionRespondents(int extractionId, IEnumerable<int> respondentIds)
        {
            var request = CreateAPIRequest(string.Format("marketsight/dataset/respondents?extractionId={0}", extractionId), HttpRequestMethod.POST);
            AddRequestContent(request, respondentIds);
            ExecuteRequest(request);
        }
    }
}
