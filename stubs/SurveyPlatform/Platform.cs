// Stand-in of the survey platform (its web API can't be had here): the users, groups, folders, surveys
// (questionnaire, translations, quota settings and quotas, respondents), panelists' points and
// MarketSight datasets of one client, in memory, behind the paths that the survey-platform proxy
// calls. Nobody answers the surveys here, so no respondent is ever touched on the platform's side.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SurveyPlatform
{
    public class Platform
    {
        private delegate Reply Handler(Match _path, NameValueCollection _query, byte[] _body);

        private class Reply
        {
            public int Status;
            public object Body;
            public string Location;

            public Reply(int _status, object _body = null)
            {
                Status = _status;
                Body = _body;
            }
        }

        private class Survey
        {
            public JObject Info;
            public JObject QuotaSettings = new JObject();
            public JToken Quotas = new JArray();
            public List<string> Questions = new List<string>();
            public List<string[]> Questionnaire = new List<string[]>();
            public Dictionary<string, string> Translations = new Dictionary<string, string>();
            public SortedDictionary<int, JObject> Respondents = new SortedDictionary<int, JObject>();
            public Dictionary<int, DateTime> Modified = new Dictionary<int, DateTime>();
        }

        private const int StatusStopped = 1, StatusActive = 3, StatusNotOnline = 4, StatusRecycleBin = 6;

        private readonly string m_key;
        private readonly object m_lock = new object();
        private readonly List<Tuple<string, Regex, Handler>> m_routes = new List<Tuple<string, Regex, Handler>>();
        private int m_lastId;
        private readonly Dictionary<int, JObject> m_users = new Dictionary<int, JObject>();
        private readonly Dictionary<int, string> m_groups = new Dictionary<int, string>();
        private readonly Dictionary<int, List<int>> m_groupUsers = new Dictionary<int, List<int>>();
        private JObject m_authentication = new JObject();
        private readonly Dictionary<int, string> m_folders = new Dictionary<int, string>();
        private readonly Dictionary<int, Survey> m_surveys = new Dictionary<int, Survey>();
        private readonly Dictionary<int, int> m_points = new Dictionary<int, int>();
        private readonly Dictionary<int, JObject> m_datasets = new Dictionary<int, JObject>();
        private readonly Dictionary<int, List<int>> m_datasetRespondents = new Dictionary<int, List<int>>();

        public Platform(string _key)
        {
            m_key = _key;
            // A client starts with its home folder.
            m_folders.Add(++m_lastId, "Surveys");

            Route("POST", "users/user/0", CreateUser);
            Route("PUT", "users/user/0", UpdateUser);
            Route("GET", "users/user", (p, q, b) => Found(m_users.Values.FirstOrDefault(u => Same((string)u["Username"], q["userName"]))));
            Route("DELETE", "system/integration/DeleteUser", DeleteUser);
            Route("POST", "users/user/group", CreateGroup);
            Route("GET", "users/user/group", (p, q, b) => Found(Group(m_groups.Keys.FirstOrDefault(g => Same(m_groups[g], q["groupName"])))));
            Route("POST", @"users/group/(\d+)/users", LinkUsersToGroup);
            Route("PUT", "system/integration/authenticationsettings", (p, q, b) => { m_authentication = Json<JObject>(b); return new Reply(200); });
            Route("GET", "users/user/folders", (p, q, b) => new Reply(200, new { Folders = m_folders.Select(f => new { Id = f.Key, Name = f.Value }) }));
            Route("GET", "users/user/surveys", (p, q, b) => new Reply(200, new { Surveys = m_surveys.Values.Select(s => s.Info) }));
            Route("POST", "survey/create", CreateSurvey);
            Route("GET", @"survey/(\d+)", (p, q, b) => OnSurvey(p, s => new Reply(200, s.Info)));
            Route("PUT", @"survey/(\d+)", UpdateSurvey);
            Route("DELETE", @"survey/(\d+)", (p, q, b) => OnSurvey(p, s => SetStatus(s, StatusRecycleBin)));
            Route("PUT", @"survey/deploy/(\d+)", (p, q, b) => OnSurvey(p, DeploySurvey));
            Route("PUT", @"survey/start/(\d+)", (p, q, b) => OnSurvey(p, s => (bool)s.Info["Deployed"] ? SetStatus(s, StatusActive) : new Reply(409, "The survey is not deployed.")));
            Route("PUT", @"survey/stop/(\d+)", (p, q, b) => OnSurvey(p, s => SetStatus(s, StatusStopped)));
            Route("POST", @"survey/import/questionnaire/(\d+)", (p, q, b) => OnSurvey(p, s => ImportQuestionnaire(s, q["importType"], Csv(b))));
            Route("POST", @"survey/import/translation/(\d+)", (p, q, b) => OnSurvey(p, s => ImportTranslations(s, q["languages"].Split(','), bool.Parse(q["overwriteTranslations"]), Csv(b))));
            Route("PUT", @"quotas/settings/(\d+)", (p, q, b) => OnSurvey(p, s => UpdateQuotaSettings(s, Json<JObject>(b))));
            Route("PUT", @"quotas/(\d+)", (p, q, b) => OnSurvey(p, s => { s.Quotas = Json<JArray>(b); return new Reply(200); }));
            Route("POST", @"system/integration/batchprocess/(\d+)", (p, q, b) => OnSurvey(p, s => UploadRespondents(s, bool.Parse(q["syncCaseIds"]), Json<JArray>(b))));
            Route("GET", @"system/integration/getids/(\d+)", (p, q, b) => OnSurvey(p, s => ModifiedRespondentIds(s, Date(q["date"]), int.Parse(q["top"]))));
            Route("POST", @"system/integration/getrespondents/(\d+)", (p, q, b) => OnSurvey(p, s => new Reply(200, new { Respondents = Json<JObject>(b)["Ids"].Select(i => (int)i).Where(s.Respondents.ContainsKey).Select(i => s.Respondents[i]) })));
            Route("POST", @"system/integration/LinkRespondentToCommandCenter/(\d+)", (p, q, b) => OnSurvey(p, s => LinkRespondents(s, Json<JArray>(b))));
            Route("DELETE", @"system/integration/DeleteUntouchedRespondent/(\d+)", (p, q, b) => OnSurvey(p, s => new Reply(200, s.Respondents.Remove(int.Parse(q["respondentId"])))));
            Route("DELETE", @"respondent/answer/(\d+)", (p, q, b) => OnSurvey(p, s => new Reply(s.Respondents.Remove(int.Parse(q["respondentId"])) ? 200 : 404)));
            Route("POST", "panel/panelist/points", GivePoints);
            Route("POST", "marketsight/dataset", AddDataset);
            Route("GET", "marketsight/dataset/respondents", (p, q, b) => new Reply(200, m_datasets.Values.Where(d => (string)d["ProjectId"] == q["projectId"]).SelectMany(d => m_datasetRespondents[(int)d["Id"]]).Distinct()));
            Route("POST", "marketsight/dataset/respondents", AddDatasetRespondents);
        }

        /// <summary>
        /// Answers one request: 401 without the client's key, 404 on an unknown path, 400 on a body
        /// or query that doesn't read.
        /// </summary>
        public void Serve(HttpListenerContext _context)
        {
            Reply reply;
            try
            {
                MemoryStream body = new MemoryStream();
                _context.Request.InputStream.CopyTo(body);
                string path = _context.Request.Url.AbsolutePath.Trim('/');
                var route = m_routes.Select(r => new { Route = r, Path = r.Item2.Match(path) }).FirstOrDefault(r => r.Route.Item1 == _context.Request.HttpMethod && r.Path.Success);
                if (_context.Request.Headers["Authorization"] != "Client " + m_key)
                    reply = new Reply(401, "Unknown client key.");
                else if (route == null)
                    reply = new Reply(404, "No such path.");
                else
                    lock (m_lock)
                        reply = route.Route.Item3(route.Path, _context.Request.QueryString, body.ToArray());
            }
            catch (Exception ex)
            {
                reply = new Reply(400, ex.Message);
            }
            try
            {
                HttpListenerResponse response = _context.Response;
                response.StatusCode = reply.Status;
                if (reply.Location != null)
                    response.AddHeader("Location", reply.Location);
                if (reply.Body != null)
                {
                    byte[] content = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply.Body));
                    response.ContentType = "application/json; charset=utf-8";
                    response.ContentLength64 = content.Length;
                    response.OutputStream.Write(content, 0, content.Length);
                }
                response.Close();
            }
            catch (Exception ex)
            {
                // The listener has answered already (411 to a body-less PUT without length) or
                // the client has gone.
                Console.WriteLine(ex.Message);
            }
        }

        private void Route(string _verb, string _path, Handler _handler)
        {
            m_routes.Add(Tuple.Create(_verb, new Regex("^" + _path + "$", RegexOptions.IgnoreCase), _handler));
        }

        #region Users and groups
        private Reply CreateUser(Match _path, NameValueCollection _query, byte[] _body)
        {
            JObject user = Json<JObject>(_body);
            if (string.IsNullOrEmpty((string)user["Username"]) || m_users.Values.Any(u => Same((string)u["Username"], (string)user["Username"])))
                return new Reply(409, "The user name is empty or taken.");
            user["Id"] = ++m_lastId;
            user["LastModification"] = DateTime.UtcNow;
            m_users.Add(m_lastId, user);
            return new Reply(201, new { UserId = m_lastId });
        }

        private Reply UpdateUser(Match _path, NameValueCollection _query, byte[] _body)
        {
            JObject user = Json<JObject>(_body);
            if (!m_users.ContainsKey((int)user["Id"]))
                return new Reply(404, "No such user.");
            user["LastModification"] = DateTime.UtcNow;
            m_users[(int)user["Id"]] = user;
            return new Reply(200);
        }

        private Reply DeleteUser(Match _path, NameValueCollection _query, byte[] _body)
        {
            int id = int.Parse(_query["userId"]);
            foreach (List<int> users in m_groupUsers.Values)
                users.Remove(id);
            return new Reply(m_users.Remove(id) ? 200 : 404);
        }

        private Reply CreateGroup(Match _path, NameValueCollection _query, byte[] _body)
        {
            string name = (string)Json<JObject>(_body)["Name"];
            if (string.IsNullOrEmpty(name) || m_groups.Values.Any(g => Same(g, name)))
                return new Reply(409, "The group name is empty or taken.");
            m_groups.Add(++m_lastId, name);
            m_groupUsers.Add(m_lastId, new List<int>());
            return new Reply(201, Group(m_lastId));
        }

        private JObject Group(int _id)
        {
            return !m_groups.ContainsKey(_id) ? null : JObject.FromObject(new { GroupId = _id, Name = m_groups[_id], Users = m_groupUsers[_id].Select(u => m_users[u]) });
        }

        private Reply LinkUsersToGroup(Match _path, NameValueCollection _query, byte[] _body)
        {
            int group = int.Parse(_path.Groups[1].Value);
            int[] users = Json<int[]>(_body);
            if (!m_groups.ContainsKey(group) || !users.All(m_users.ContainsKey))
                return new Reply(404, "No such group or user.");
            m_groupUsers[group] = m_groupUsers[group].Union(users).ToList();
            return new Reply(200);
        }
        #endregion

        #region Surveys
        private Reply OnSurvey(Match _path, Func<Survey, Reply> _action)
        {
            Survey survey;
            return m_surveys.TryGetValue(int.Parse(_path.Groups[1].Value), out survey) ? _action(survey) : new Reply(404, "No such survey.");
        }

        private Reply CreateSurvey(Match _path, NameValueCollection _query, byte[] _body)
        {
            JObject survey = Json<JObject>(_body);
            if (string.IsNullOrEmpty((string)survey["Name"]) || !m_folders.ContainsKey((int)survey["FolderId"]))
                return new Reply(400, "The survey needs a name and a folder.");
            m_surveys.Add(++m_lastId, new Survey { Info = JObject.FromObject(new { Id = m_lastId, Name = survey["Name"], Description = survey["Description"], FolderId = survey["FolderId"], Status = StatusNotOnline, PendingChanges = survey["PendingChanges"], Deployed = false }) });
            return new Reply(201) { Location = "/survey/" + m_lastId };
        }

        private Reply UpdateSurvey(Match _path, NameValueCollection _query, byte[] _body)
        {
            JObject changes = Json<JObject>(_body);
            return OnSurvey(_path, s =>
            {
                foreach (string name in new[] { "Name", "Description", "FolderId", "PendingChanges" })
                    s.Info[name] = changes[name];
                return new Reply(200);
            });
        }

        private Reply SetStatus(Survey _survey, int _status)
        {
            _survey.Info["Status"] = _status;
            return new Reply(200);
        }

        private Reply DeploySurvey(Survey _survey)
        {
            if ((int)_survey.Info["Status"] == StatusRecycleBin)
                return new Reply(409, "The survey is in the recycle bin.");
            _survey.Info["Deployed"] = true;
            _survey.Info["PendingChanges"] = false;
            return new Reply(200);
        }

        /// <summary>
        /// Takes the questionnaire's rows (columns Item, Name, ...); Overwrite drops the questions
        /// there were, the other kinds add to them. Tells the counts and the questions added.
        /// </summary>
        private Reply ImportQuestionnaire(Survey _survey, string _importType, List<string[]> _rows)
        {
            int item = Array.IndexOf(_rows[0], "Item"), name = Array.IndexOf(_rows[0], "Name");
            List<string[]> rows = _rows.Skip(1).ToList();
            Func<string[], int> count = items => rows.Count(r => items.Contains(r[item]));
            if (_importType == "Overwrite")
            {
                _survey.Questions.Clear();
                _survey.Questionnaire.Clear();
            }
            List<string> appended = rows.Where(r => r[item] == "QUESTION").Select(r => r[name]).Except(_survey.Questions).ToList();
            _survey.Questions.AddRange(appended);
            _survey.Questionnaire.AddRange(rows);
            _survey.Info["PendingChanges"] = true;
            return new Reply(200, new
            {
                ImportedBlocks = count(new[] { "BLOCK" }),
                ImportedQuestions = count(new[] { "QUESTION" }),
                ImportedLogics = count(new[] { "ASKLOGIC", "SKIPLOGIC" }),
                ImportedActions = count(new[] { "PRELOADACTION", "POSTANSWERACTION" }),
                AppendedQuestions = appended
            });
        }

        /// <summary>
        /// Takes the texts of the languages asked for (columns Item, Property, Id, then one per
        /// language), keeping the texts there were unless told to overwrite them.
        /// </summary>
        private Reply ImportTranslations(Survey _survey, string[] _languages, bool _overwrite, List<string[]> _rows)
        {
            var imported = _languages.Where(l => _rows[0].Contains(l)).Select(language =>
            {
                int column = Array.IndexOf(_rows[0], language), count = 0;
                foreach (string[] row in _rows.Skip(1).Where(r => r[column] != ""))
                {
                    string key = string.Join("|", language, row[0], row[1], row[2]);
                    if (_overwrite || !_survey.Translations.ContainsKey(key))
                    {
                        _survey.Translations[key] = row[column];
                        count++;
                    }
                }
                return new { Count = count, Language = language };
            }).ToList();
            return new Reply(200, new { ImportedLanguages = imported });
        }

        private Reply UpdateQuotaSettings(Survey _survey, JObject _settings)
        {
            foreach (JProperty setting in _settings.Properties().Where(p => p.Value.Type != JTokenType.Null))
                _survey.QuotaSettings[setting.Name] = setting.Value;
            return new Reply(200);
        }
        #endregion

        #region Respondents
        /// <summary>
        /// Adds or updates (same ExternalId) each respondent; a new one takes its case number as id
        /// when asked to and when it has one, else the next free id. Tells the ids given.
        /// </summary>
        private Reply UploadRespondents(Survey _survey, bool _syncCaseIds, JArray _respondents)
        {
            var mapping = new List<object>();
            foreach (JObject respondent in _respondents)
            {
                string externalId = (string)respondent["ExternalId"];
                JObject known = _survey.Respondents.Values.FirstOrDefault(r => (string)r["ExternalId"] == externalId);
                int caseId, id = known != null ? (int)known["Id"]
                    : _syncCaseIds && int.TryParse(externalId, out caseId) && !_survey.Respondents.ContainsKey(caseId) ? caseId
                    : _survey.Respondents.Keys.DefaultIfEmpty(0).Max() + 1;
                respondent["Id"] = id;
                if (respondent["Histories"] == null || respondent["Histories"].Type == JTokenType.Null)
                    respondent["Histories"] = new JArray();
                _survey.Respondents[id] = respondent;
                _survey.Modified[id] = DateTime.UtcNow;
                mapping.Add(new { A4SID = id, CCID = externalId, SyncStatus = 0 });
            }
            return new Reply(200, new { RespondentIdsMapping = mapping });
        }

        private Reply ModifiedRespondentIds(Survey _survey, DateTime _since, int _top)
        {
            var modified = _survey.Modified.Where(m => _survey.Respondents.ContainsKey(m.Key) && m.Value > _since).OrderBy(m => m.Value).Take(_top).ToList();
            return new Reply(200, new { RespondentIds = modified.Select(m => m.Key), LastestModifiedDateTime = modified.Count == 0 ? (DateTime?)null : modified.Last().Value });
        }

        private Reply LinkRespondents(Survey _survey, JArray _links)
        {
            foreach (JObject link in _links.Where(l => _survey.Respondents.ContainsKey((int)l["Id"])))
                _survey.Respondents[(int)link["Id"]]["ExternalId"] = link["ExternalId"];
            return new Reply(200);
        }
        #endregion

        #region Rewards and MarketSight
        private Reply GivePoints(Match _path, NameValueCollection _query, byte[] _body)
        {
            JObject reward = Json<JObject>(_body);
            int panelist = int.Parse(_query["panelistId"]), balance;
            m_points.TryGetValue(panelist, out balance);
            balance += (int)reward["operation"] == 1 ? -(int)reward["points"] : (int)reward["points"];
            if (balance < 0)
                return new Reply(409, "Not enough points.");
            m_points[panelist] = balance;
            return new Reply(200);
        }

        private Reply AddDataset(Match _path, NameValueCollection _query, byte[] _body)
        {
            JObject dataset = new JObject { ["Id"] = ++m_lastId, ["Size"] = _body.Length };
            foreach (string name in new[] { "projectId", "projectName", "projectFolderPath", "fileName", "type" })
                dataset[char.ToUpper(name[0]) + name.Substring(1)] = _query[name];
            m_datasets.Add(m_lastId, dataset);
            m_datasetRespondents.Add(m_lastId, new List<int>());
            return new Reply(200, m_lastId);
        }

        private Reply AddDatasetRespondents(Match _path, NameValueCollection _query, byte[] _body)
        {
            int extraction = int.Parse(_query["extractionId"]);
            if (!m_datasets.ContainsKey(extraction))
                return new Reply(404, "No such dataset.");
            m_datasetRespondents[extraction].AddRange(Json<int[]>(_body));
            return new Reply(200);
        }
        #endregion

        #region Reading
        private static Reply Found(object _item)
        {
            return _item == null ? new Reply(404, "Not found.") : new Reply(200, _item);
        }

        private static bool Same(string _name, string _other)
        {
            return string.Equals(_name, _other, StringComparison.OrdinalIgnoreCase);
        }

        private static T Json<T>(byte[] _body)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(_body));
        }

        /// <summary>
        /// A date of the query; its "+" has been read as a space.
        /// </summary>
        private static DateTime Date(string _value)
        {
            return DateTime.Parse(_value.Replace(' ', '+'), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// The rows of a CSV text (RFC 4180), its header first.
        /// </summary>
        private static List<string[]> Csv(byte[] _body)
        {
            string text = Encoding.UTF8.GetString(_body);
            List<string[]> rows = new List<string[]>();
            List<string> row = new List<string>();
            StringBuilder value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    value.Append(text[++i]);
                else if (c == '"')
                    quoted = !quoted;
                else if (!quoted && (c == ',' || c == '\n'))
                {
                    row.Add(value.ToString().TrimEnd('\r'));
                    value.Clear();
                    if (c == '\n')
                    {
                        rows.Add(row.ToArray());
                        row.Clear();
                    }
                }
                else
                    value.Append(c);
            }
            if (value.Length > 0 || row.Count > 0)
            {
                row.Add(value.ToString());
                rows.Add(row.ToArray());
            }
            return rows;
        }
        #endregion
    }
}
