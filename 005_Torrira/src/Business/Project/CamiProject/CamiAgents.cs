/*
 * Builds the list of agents to synchronise for a CAMI project deployment and saves respondent sync
 * values. CamiAgents fills its list once, with one CamiAgent per row from
 * Data.Agents.GetAgentsList. When it is built with a RespondentsCamiFields, it also adds one
 * CamiRespondentAgent per respondent from a query that turns stored responses into columns.
 * CamiRespondentAgent reads those columns from its DataRow, keeps changes in the row, and writes
 * the app-installed flag and provider id back to the Response table with an update-or-insert
 * batch. RespondentsCamiFields names the question whose response holds each value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torrira.Data.Agent;
using Torrira.Common.DataAccessLayer;
using Torrira.Data.Project.CamiProject;

namespace Torrira.Business.Project.CamiProject
{
    [Serializable]
    public class CamiAgents : Data.BaseBusinessClass
    {
        /// <summary>
        /// Used for the respondent query and passed to every CamiAgent.
        /// </summary>
        VxDbClient client;
        DirectoryServer.ProjectManagement.ProjectDeploymentCAMI module;
        List<ICamiAgent> agentsList;
        bool doIncludeRespondents;
        RespondentsCamiFields resCamiFields;
        int syncOwnerId;

        public CamiAgents(VxDbClient _client, DirectoryServer.ProjectManagement.ProjectDeploymentCAMI _module, int _syncOwnerId)
        {
            client = _client;
            module = _module;
            // Without field names the respondent query cannot be built, so this constructor limits
            // the list to project agents.
            doIncludeRespondents = false;
            syncOwnerId = _syncOwnerId;
        }

        public CamiAgents(VxDbClient _client, DirectoryServer.ProjectManagement.ProjectDeploymentCAMI _module, int _syncOwnerId, RespondentsCamiFields _resCamiFields)
        {
            client = _client;
            module = _module;
            resCamiFields = _resCamiFields;
            doIncludeRespondents = true;
            syncOwnerId = _syncOwnerId;
        }

        public List<ICamiAgent> GetCamiAgentList()
        {
            // The list is built once per instance; later calls return the same list even if the
            // database has changed.
            if (agentsList != null)
            {
                return agentsList;
            }
            else
            {
                agentsList = new List<ICamiAgent>();
                GetProjectAgent();

                if (doIncludeRespondents)
                {
                    GetRespondentAgent();
                }

            }

            return agentsList;
        }

        private void GetProjectAgent()
        {
            // A null table leaves the list without project agents, but respondent agents are still
            // added afterwards.
            DataTable dt = Data.Agents.GetAgentsList(module.ID);

            if (dt == null)
            {
                return;
            }

            CreateProjectDbClient(module.ProjectContainer.ID);
            foreach (DataRow dr in dt.Rows)
            {
                // Int32.Parse throws on an ID that is not a whole number, which aborts the whole
                // list build.
                agentsList.Add(new Data.Agent.CamiAgent(client, module, Int32.Parse(dr["ID"].ToString())));
            }

        }

        private void GetRespondentAgent()
        {
            System.Data.DataSet dsResp = GetRespondentsToSync();

            if (dsResp == null)
            {
                return;
            }

            // Only the first table of the result is read; each row becomes one agent that keeps a
            // reference to it.
            foreach (DataRow dr in dsResp.Tables[0].Rows)
            {
                agentsList.Add(new CamiRespondentAgent(module, syncOwnerId, dr));
            }

        }

        /// <summary>
        /// Returns null when no field names were given, which GetRespondentAgent treats as having
        /// no respondents.
        /// </summary>
        private System.Data.DataSet GetRespondentsToSync()
        {
            if (resCamiFields == null)
            {
                return null;
            }


            // Returns one row per respondent, with no filter on Respondent. Each column is a
            // scalar subquery that takes the response to one question with matrix 1, mention 1 and
            // type 0. SQL Server raises an error if a subquery matches more than one response, and
            // yields NULL if it matches none, which the agent's getters turn into empty text.
            // Question names go in as N literals with their quotes doubled.
            string query = "SELECT ResRespondent, " +
                " ( SELECT   RpsContent FROM  Response WHERE     (RpsRespondent = resp.ResRespondent ) AND (RpsMatrix = 1) AND (RpsMention = 1) AND (RpsQuestion = N'" + CamiRespondentAgent.EscapeSqlLiteral(resCamiFields.QuestionNoTel) + "') AND (RpsType = 0) ) as RespPhoneNumber, " +
                " ( SELECT   RpsContent FROM  Response WHERE     (RpsRespondent = resp.ResRespondent ) AND (RpsMatrix = 1) AND (RpsMention = 1) AND (RpsQuestion = N'" + CamiRespondentAgent.EscapeSqlLiteral(resCamiFields.QuestionPays) + "') AND (RpsType = 0) ) as RespCountryId, " +
                " ( SELECT   RpsContent FROM  Response WHERE     (RpsRespondent = resp.ResRespondent ) AND (RpsMatrix = 1) AND (RpsMention = 1) AND (RpsQuestion = N'" + CamiRespondentAgent.EscapeSqlLiteral(resCamiFields.QuestionFullName) + "') AND (RpsType = 0) ) as RespFullName, " +
                " ( SELECT   RpsContent FROM  Response WHERE     (RpsRespondent = resp.ResRespondent ) AND (RpsMatrix = 1) AND (RpsMention = 1) AND (RpsQuestion = N'" + CamiRespondentAgent.EscapeSqlLiteral(resCamiFields.QuestionUserName) + "') AND (RpsType = 0) ) as RespUserName, " +
                " ( SELECT   RpsContent FROM  Response WHERE     (RpsRespondent = resp.ResRespondent ) AND (RpsMatrix = 1) AND (RpsMention = 1) AND (RpsQuestion = N'" + CamiRespondentAgent.EscapeSqlLiteral(resCamiFields.QuestionPassword) + "') AND (RpsType = 0) ) as RespPassword, " +
                " ( SELECT   RpsContent FROM  Response WHERE     (RpsRespondent = resp.ResRespondent ) AND (RpsMatrix = 1) AND (RpsMention = 1) AND (RpsQuestion = N'" + CamiRespondentAgent.EscapeSqlLiteral(resCamiFields.QuestionLanguage) + "') AND (RpsType = 0) ) as RespLanguage, " +
                " ( SELECT   RpsContent FROM  Response WHERE     (RpsRespondent = resp.ResRespondent ) AND (RpsMatrix = 1) AND (RpsMention = 1) AND (RpsQuestion = N'" + CamiRespondentAgent.EscapeSqlLiteral(resCamiFields.QuestionProviderId) + "') AND (RpsType = 0) ) as RespProviderId, " +
                " ( SELECT   RpsContent FROM  Response WHERE     (RpsRespondent = resp.ResRespondent ) AND (RpsMatrix = 1) AND (RpsMention = 1) AND (RpsQuestion = N'" + CamiRespondentAgent.EscapeSqlLiteral(resCamiFields.QuestionIsAppInstalled) + "') AND (RpsType = 0) ) as RespIsAppInstalled " +
                " FROM Respondent AS resp " +
                " ";

            return client.ExecuteQuery(query);
        }
    }

    [Serializable]
    public class CamiRespondentAgent : Data.BaseBusinessClass, ICamiAgent
    {

        uint projectId;
        DataRow respondentRow;
        /// <summary>
        /// Written as ModifiedBy on every response that Save writes.
        /// </summary>
        internal int syncOwnerId;


        public CamiRespondentAgent(DirectoryServer.ProjectManagement.ProjectDeploymentCAMI _camiModule, int _syncOwnerId, DataRow _row)
        {
            // Only the project id is kept from the module; it scopes CamiAssignation, the save
            // queries and the project database client.
            projectId = _camiModule.ProjectContainer.ID;
            respondentRow = _row;
            syncOwnerId = _syncOwnerId;
        }

        public bool IsAssignedToProject
        {
            get
            {
                // The sync mark lives in CamiAssignation, not in the row, so each access creates a
                // new one and asks it again.
                string respId = respondentRow["ResRespondent"] == DBNull.Value ? "" : (string)respondentRow["ResRespondent"];
                CamiAssignation camiAssignation = new CamiAssignation(projectId);

                return camiAssignation.IsMarkAsSync(respId);

            }
            set
            {
                CamiAssignation camiAssignation = new CamiAssignation(projectId);
                string respId = respondentRow["ResRespondent"] == DBNull.Value ? "" : (string)respondentRow["ResRespondent"];

                // True marks the respondent id as synchronised and false removes the mark; a NULL
                // ResRespondent is passed as empty text.
                if (value)
                {
                    camiAssignation.MarkAsSync(respId);
                }
                else
                {
                    camiAssignation.UnMarkAsSync(respId);
                }

            }
        }

        public string Id
        {
            get
            {
                // The casts in these getters require the columns to hold strings; a NULL column
                // reads as empty text.
                if (respondentRow["ResRespondent"] != DBNull.Value)
                {
                    return (string)respondentRow["ResRespondent"];
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Respondents always count as selected, and assignments are ignored.
        /// </summary>
        public bool IsSelected { get => true; set { } }
        public bool IsAppInstalled
        {
            get
            {
                string isAppInist = respondentRow["RespIsAppInstalled"] == DBNull.Value ? "" : (string)respondentRow["RespIsAppInstalled"];

                // Only the exact text 1 counts as installed; 0, true or an empty value all read as
                // false.
                if (isAppInist == "1")
                {
                    return true;
                }
                return false;
            }
            set
            {
                // The setter only changes the in-memory row; Save writes it back.
                if (value)
                {
                    respondentRow["RespIsAppInstalled"] = "1";
                }
                else
                {
                    respondentRow["RespIsAppInstalled"] = "0";
                }
            }
        }

        public bool IsAgentAtPrylos
        {
            get
            {
                // Depends on ProviderUserId: the text 42 gives true, while an empty, non-numeric
                // or -1 value gives false.
                return ProviderUserId != -1;
            }
        }

        public string UserName
        {
            get
            {
                if (respondentRow["RespUserName"] != DBNull.Value)
                {
                    return (string)respondentRow["RespUserName"];
                }
                else
                {
                    return "";
                }

            }
        }

        public string Password
        {
            get
            {
                if (respondentRow["RespPassword"] != DBNull.Value)
                {
                    return (string)respondentRow["RespPassword"];
                }
                else
                {
                    return "";
                }
            }
        }

        public string Language
        {
            get
            {
                if (respondentRow["RespLanguage"] != DBNull.Value)
                {
                    return (string)respondentRow["RespLanguage"];
                }
                else
                {
                    return "";
                }

            }
        }

        public string FirstName
        {
            get
            {
                // FirstName and LastName both return the whole RespFullName value.
                if (respondentRow["RespFullName"] != DBNull.Value)
                {
                    return (string)respondentRow["RespFullName"];
                }
                else
                {
                    return "";
                }

            }
        }
        public string LastName
        {
            get
            {
                if (respondentRow["RespFullName"] != DBNull.Value)
                {
                    return (string)respondentRow["RespFullName"];
                }
                else
                {
                    return "";
                }

            }
        }
        public string CamiPhoneNumber
        {
            get
            {
                if (respondentRow["RespPhoneNumber"] != DBNull.Value)
                {
                    return (string)respondentRow["RespPhoneNumber"];
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // Phone and country changes stay in the row; Save does not write them.
                respondentRow["RespPhoneNumber"] = value;
            }
        }
        public string CamiCountryId
        {
            get
            {
                if (respondentRow["RespCountryId"] != DBNull.Value)
                {
                    return (string)respondentRow["RespCountryId"];
                }
                else
                {
                    return "";
                }
            }

            set
            {
                respondentRow["RespCountryId"] = value;
            }
        }

        public int ProviderUserId
        {
            get
            {
                int res;
                // A missing or non-numeric value becomes -1: the text abc gives -1 and the text 17
                // gives 17.
                if (!int.TryParse((respondentRow["RespProviderId"] == DBNull.Value ? "" : (string)respondentRow["RespProviderId"]), out res))
                {
                    res = -1;
                }

                return res;
            }
            set
            {
                respondentRow["RespProviderId"] = value.ToString();
            }
        }

        public void Save()
        {
            // Writes two responses, each as its own batch on the project database.
            VxDbClient client = CreateProjectDbClient(projectId);
            string respId = respondentRow["ResRespondent"] == DBNull.Value ? "" : (string)respondentRow["ResRespondent"];

            // A fresh RespondentsCamiFields is enough because the two question names used here are
            // fixed, read-only values. Save therefore updates the same questions the respondent
            // query read.
            RespondentsCamiFields resCamiFields = new RespondentsCamiFields();

            // The flag is stored as the text 1 or 0, the form that IsAppInstalled reads back.
            string isAppInstStr = "0";
            if (IsAppInstalled)
            {
                isAppInstStr = "1";
            }

            client.ExecuteNonQuery(GetSaveQuestionValueQuery(respId, resCamiFields.QuestionIsAppInstalled, isAppInstStr));
            client.ExecuteNonQuery(GetSaveQuestionValueQuery(respId, resCamiFields.QuestionProviderId, ProviderUserId.ToString()));


        }

        public string GetSaveQuestionValueQuery(string _respondentId, string _questionName, string _value)
        {
            string respondentId = EscapeSqlLiteral(_respondentId);
            string questionName = EscapeSqlLiteral(_questionName);
            string value = EscapeSqlLiteral(_value);

            // Update-or-insert in one batch. The UPDATE changes the matching response, and if
            // @@ROWCOUNT shows no row changed, the INSERT adds one with matrix 1, mention 1 and
            // type 0, so the next save and the respondent query both find it. The three text
            // values are escaped, so O'Neil is written as 'O''Neil'; projectId and syncOwnerId are
            // numbers and go in unquoted.
            return @" UPDATE Response SET " +
                    @"   ProjectId = " + projectId.ToString() + "," +
                    @"   ModifiedBy = " + syncOwnerId + "," +
                    @"   Modified = GETUTCDATE()," +
                    @"   RpsContent = '" + value + "' " +
                @" WHERE " +
                    @"   RpsRespondent = '" + respondentId + "' AND " +
                    @"   RpsQuestion = '" + questionName + "' AND " +
                    @"   RpsMatrix = 1 AND " +
                    @"   RpsMention = 1 AND " +
                    @"   RpsType = 0 " +
                    @" IF @@ROWCOUNT = 0 " +
                @" BEGIN " +
                    @"   INSERT INTO response " +
                    @"       ( " +
                    @"           RpsRespondent, " +
                    @"           ProjectId, " +
                    @"           CollectMode, " +
                    @"           ModifiedBy, " +
                    @"           Modified, " +
                    @"           RpsQuestion, " +
                    @"           RpsMatrix, " +
                    @"           RpsMention, " +
                    @"           RpsContent, " +
                    @"           rpsOpened, " +
                    @"           rpsType " +
                    @"       ) " +
                    @"   VALUES " +
                    @"       ( " +
                    @"           '" + respondentId + "', " +
                    @"           " + projectId.ToString() + ", " +
                    @"           0, " +
                    @"           " + syncOwnerId + ", " +
                    @"           GETUTCDATE(), " +
                    @"           '" + questionName + "', " +
                    @"           1, " +
                    @"           1, " +
                    @"           '" + value + "', " +
                    @"           '', " +
                    @"           0 " +
                    @"       ) " +
                @" END ";

        }

        internal static string EscapeSqlLiteral(string _text)
        {
            // Null passes through as null, which string concatenation then treats as empty text.
            if (_text == null)
            {
                return null;
            }

            // Doubling each single quote keeps the text inside a T-SQL string literal: a'b becomes
            // a''b.
            return _text.Replace("'", "''");
        }

    }

    public class RespondentsCamiFields
    {
        /// <summary>
        /// These six names start empty; the respondent query uses whatever they hold when
        /// GetCamiAgentList first runs.
        /// </summary>
        string questionNoTel = string.Empty;
        public string QuestionNoTel
        {
            get { return questionNoTel; }
            set { questionNoTel = value; }
        }


        string questionPays = string.Empty;
        public string QuestionPays
        {
            get { return questionPays; }
            set { questionPays = value; }
        }

        string questionFullName = string.Empty;
        public string QuestionFullName
        {
            get { return questionFullName; }
            set { questionFullName = value; }
        }

        string questionUserName = string.Empty;
        public string QuestionUserName
        {
            get { return questionUserName; }
            set { questionUserName = value; }
        }



        string questionPassword = string.Empty;
        public string QuestionPassword
        {
            get { return questionPassword; }
            set { questionPassword = value; }
        }

        string questionLanguage = string.Empty;
        public string QuestionLanguage
        {
            get { return questionLanguage; }
            set { questionLanguage = value; }
        }

        /// <summary>
        /// Read-only, unlike the names above, so every instance, including the one Save creates,
        /// uses the same two question names.
        /// </summary>
        string questionProviderId = "CAMIPID";
        public string QuestionProviderId
        {
            get
            {
                return questionProviderId;
            }
        }

        string questionIsAppInstalled = "APPINST";
        public string QuestionIsAppInstalled
        {
            get
            {
                return questionIsAppInstalled;
            }
        }
    }
}
