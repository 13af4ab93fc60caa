/*
 * Holds the connection settings for the external service endpoints of one directory context:
 * endpoint URLs, an application ID, the login, password and client ID, and a reception service URL
 * with its own credentials. The constructor first resolves the context for the given ID and then
 * reads the matching CamiSystemConfig row. Fields therefore start from their declared defaults and
 * are overwritten only where a row exists. Callers may change values through the properties and
 * persist them with Save, which updates or inserts the row for the same context. The two XML
 * methods render the current login, password and client ID as an authentification fragment.
 */
using System;
using System.Text;
using System.Data;
using System.Security;
using Torrira.Common.DataAccessLayer;
using DirectoryServer;
 
namespace Torrira.Data.Project.CamiProject
{
    [Serializable]
    public  class CamiConfig : BaseBusinessClass
    {
        /// <summary>
        /// Project ID passed to the constructor; it is used only to select the working company on
        /// the directory server client.
        /// </summary>
        private int currentModuleId;
        /// <summary>
        /// Working company ID copied from the directory server; it keys the CamiSystemConfig row in
        /// both Load and Save.
        /// </summary>
        private uint contextId;
        private string context;
 		
        #region Variables d'instances
 
        /// <summary>
        /// These defaults stay in effect when no CamiSystemConfig row exists for the context.
        /// Otherwise Load overwrites them, and the last three only when their columns are present
        /// and non-null.
        /// </summary>
        private string prylosCreateUserUrl = "http://survey.sypiens.com/services/httpxml/createUser.jsp";
        private string prylosCreateQuestUrl = "http://survey.sypiens.com/survey/services/createSurveyTorrira.jsp";       
        private string prylosAssignUserUrl = "http://survey.sypiens.com/survey/services/affectUsers.jsp";
        private string prylosSendApplicationUrl = "http://survey.sypiens.com/services/httpxml/sendInstallationSMS.jsp";
        private string prylosDesafectUserUrl = "http://survey.sypiens.com/survey/services/desaffectUsers.jsp";
        private string prylosApplicationID = "17";
        /// <summary>
        /// Empty until Load finds a row; these values feed both XML authentication fragments and
        /// Save.
        /// </summary>
        private string login = "";
        private string password = "";
        private string clientid = "";
        private string receptionServiceUrl = "";
        private string receptionServicelogin = "";
        private string receptionServicePassword = "";
        #endregion
 
        #region Constructeurs
 
        /// <summary>
        /// SetContextId must run before Load, because Load filters on the contextId it sets; in the
        /// reverse order the query would use the uint default of 0.
        /// </summary>
        public CamiConfig(int _projectId)
        {          
            currentModuleId = _projectId;
            this.SetContextId();
            Load();
        }
        #endregion
 
        #region Métodos privados o internos
                /// <summary>
                /// Selects the working company for the module ID on a directory server client, then
                /// copies the client's WorkingCompanyId and Context into the fields used by Load,
                /// Save and the Context property.
                /// </summary>
                private void SetContextId()
        {
            DirectoryServerClient dsClient = GetWorkingDirectoryServer();
            dsClient.SetWorkingCompanyForSelectedItem((uint)currentModuleId);
            this.contextId = dsClient.WorkingCompanyId;
            this.context = dsClient.Context;
        }
        
        /// <summary>
        /// Read-only; it is set once from the directory server during construction.
        /// </summary>
        public string Context
        {
            get { return context; }
        }

        public string PrylosCreateUserUrl
        {
            get { return this.prylosCreateUserUrl; }
            set { this.prylosCreateUserUrl = value; }
        }

        public string PrylosCreateQuestUrl
        {
            get { return this.prylosCreateQuestUrl; }
            set { this.prylosCreateQuestUrl = value; }
        }

        public string PrylosAssignUserUrl
        {
            get { return this.prylosAssignUserUrl; }
            set { this.prylosAssignUserUrl = value; }
        }

        public string PrylosSendApplicationUrl
        {
            get { return this.prylosSendApplicationUrl; }
            set { this.prylosSendApplicationUrl = value; }
        }

        public string PrylosDesafectUserUrl
        {
            get { return this.prylosDesafectUserUrl; }
            set { this.prylosDesafectUserUrl = value; }
        }

        /// <summary>
        /// Kept as a string, because Load casts the column to string and Save writes it back as a
        /// string parameter.
        /// </summary>
        public string PrylosApplicationID
        {
            get { return this.prylosApplicationID; }
            set { this.prylosApplicationID = value; }
        }

        public string Login
        {
            get { return this.login; }
            set { this.login = value; }
        }

        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        public string Clientid
        {
            get { return this.clientid; }
            set { this.clientid = value; }
        }

        public string ReceptionServiceUrl
        {
            get { return this.receptionServiceUrl; }
            set { this.receptionServiceUrl = value; }
        }

        public string ReceptionServicelogin
        {
            get { return this.receptionServicelogin; }
            set { this.receptionServicelogin = value; }
        }

        public string ReceptionServicePassword
        {
            get { return this.receptionServicePassword; }
            set { this.receptionServicePassword = value; }
        }
        #endregion

        #region Metodos Publicos

        /// <summary>
        /// Retourne le node XML avec les paramètres d'authentification à Prylos
        /// </summary>
        /// <returns></returns>
        public string GetXMLAuthenticationNodeBase()
        {
            // Builds the fragment line by line with CRLF endings and two-space indents, wrapped in
            // a blank line before and after. Each value passes through SecurityElement.Escape so
            // XML-special characters become entities; for example, a login of a&b is written as
            // a&amp;b. The client ID goes in an element named id.
            StringBuilder sb = new StringBuilder();
            string indentation = "  ";
            sb.Append("\r\n");
            sb.Append(indentation + "<authentification>\r\n");
            sb.Append(indentation + indentation + "<login>" + SecurityElement.Escape(this.login) + "</login>\r\n");
            sb.Append(indentation + indentation + "<password>" + SecurityElement.Escape(this.password) + "</password>\r\n");
            sb.Append(indentation + indentation + "<id>" + SecurityElement.Escape(this.clientid) + "</id>\r\n");
            sb.Append(indentation + "</authentification>\r\n");
            sb.Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// retourne le node xml avec les paramètres d'authentification à Prylos sans le  DOCTYPE
        /// </summary>
        /// <returns></returns>
        public string GetXMLAuthenticationNodeTorriraApi()
        {
            // Same layout and escaping as GetXMLAuthenticationNodeBase, except that the client ID
            // goes in an element named clientid instead of id; the output differs in that element
            // name only.
            StringBuilder sb = new StringBuilder();
            string indentation = "  ";
            sb.Append("\r\n");
            sb.Append(indentation + "<authentification>\r\n");
            sb.Append(indentation + indentation + "<login>" + SecurityElement.Escape(this.login) + "</login>\r\n");
            sb.Append(indentation + indentation + "<password>" + SecurityElement.Escape(this.password) + "</password>\r\n");
            sb.Append(indentation + indentation + "<clientid>" + SecurityElement.Escape(this.clientid) + "</clientid>\r\n");
            sb.Append(indentation + "</authentification>\r\n");
            sb.Append("\r\n");
            return sb.ToString();
        }
        #endregion

        #region Métodos privados o internos
        /// <summary>
        /// Charge la configuration
        /// </summary>
        private void Load()
        {
            // The uint contextId is cast to int for the parameter. Only the first returned row is
            // read, so any further rows for the same context are ignored.
            DataSet dsConfig = CreateSystemDbClient().ExecuteQuery("SELECT * FROM CamiSystemConfig WHERE contextId = @contextId", new VxDbParameter[] { new VxDbParameter(VxDbType.String, "@contextId", (int)contextId) });

            // With zero rows every field keeps its declared default, including the empty
            // credentials.
            if (dsConfig.Tables[0].Rows.Count >= 1)
            {
                // These three columns are cast unconditionally, so they must exist and be
                // non-null: a DBNull value makes the cast throw InvalidCastException, and a
                // missing column makes the row indexer throw ArgumentException.
                prylosCreateQuestUrl = (string) dsConfig.Tables[0].Rows[0]["prylosCreateQuestUrl"];
                prylosAssignUserUrl = (string) dsConfig.Tables[0].Rows[0]["prylosAssignUserUrl"];
                prylosCreateUserUrl = (string) dsConfig.Tables[0].Rows[0]["prylosCreateUserUrl"];
                // The three optional columns are checked for presence and for DBNull, so a table
                // without them, or a null value, leaves the declared default in place.
                if(dsConfig.Tables[0].Columns.Contains("prylosSendApplicationUrl") && dsConfig.Tables[0].Rows[0]["prylosSendApplicationUrl"] != null && dsConfig.Tables[0].Rows[0]["prylosSendApplicationUrl"] != DBNull.Value)
                {
                    prylosSendApplicationUrl = (string)dsConfig.Tables[0].Rows[0]["prylosSendApplicationUrl"];
                }
                if(dsConfig.Tables[0].Columns.Contains("prylosDesafectUserUrl") && dsConfig.Tables[0].Rows[0]["prylosDesafectUserUrl"] != null && dsConfig.Tables[0].Rows[0]["prylosDesafectUserUrl"] != DBNull.Value)
                {
                    prylosDesafectUserUrl = (string)dsConfig.Tables[0].Rows[0]["prylosDesafectUserUrl"];
                }
                if(dsConfig.Tables[0].Columns.Contains("prylosApplicationID") && dsConfig.Tables[0].Rows[0]["prylosApplicationID"] != null && dsConfig.Tables[0].Rows[0]["prylosApplicationID"] != DBNull.Value)
                {
                    prylosApplicationID = (string)dsConfig.Tables[0].Rows[0]["prylosApplicationID"];
                }
                // The credential and reception columns are also cast unconditionally and carry the
                // same non-null requirement as the URL columns above.
                login = (string) dsConfig.Tables[0].Rows[0]["login"];
                password = (string) dsConfig.Tables[0].Rows[0]["password"];
                clientid = (string) dsConfig.Tables[0].Rows[0]["clientid"];
                receptionServiceUrl = (string) dsConfig.Tables[0].Rows[0]["receptionServiceUrl"];
                receptionServicelogin = (string) dsConfig.Tables[0].Rows[0]["receptionServicelogin"];
                receptionServicePassword = (string) dsConfig.Tables[0].Rows[0]["receptionServicePassword"];
            }
        }

        /// <summary>
        /// Sauve la configuration
        /// </summary>
        public void Save()
        {
            // Runs an update-or-insert as one T-SQL batch. The UPDATE targets the context's row,
            // and when @@ROWCOUNT reports that no row changed, the INSERT creates one. Save
            // therefore writes the current field values whether or not a row already existed.
            VxDbClient dbClient = CreateSystemDbClient();
            // The local copy shadows the field and converts the uint to int for the parameter.
            int contextId = (int) this.contextId;

            // The @@ROWCOUNT check must directly follow the UPDATE, since any statement placed
            // between them would reset the count and break the insert decision.
            string sqlStatement = @" UPDATE CamiSystemConfig " 
             + @" SET login = @login " 
             + @" ,password = @password " 
             + @" ,clientid = @clientid " 
             + @" ,prylosCreateQuestUrl = @prylosCreateQuestUrl " 
             + @" ,prylosAssignUserUrl = @prylosAssignUserUrl " 
             + @" ,prylosCreateUserUrl = @prylosCreateUserUrl " 
             + @" ,receptionServiceUrl = @receptionServiceUrl " 
             + @" ,receptionServicelogin = @receptionServicelogin " 
             + @" ,receptionServicePassword = @receptionServicePassword " 
             + @" ,prylosSendApplicationUrl = @prylosSendApplicationUrl " 
             + @" ,prylosDesafectUserUrl = @prylosDesafectUserUrl " 
             + @" ,prylosApplicationID = @prylosApplicationID " 
             + @" WHERE contextId = @contextId " 
             +  "\r\n  IF @@ROWCOUNT = 0 " 
             +  @" BEGIN " 
             +  @" INSERT INTO CamiSystemConfig " 
             + @"     (contextId ,login ,password ,clientid ,prylosCreateQuestUrl ,prylosAssignUserUrl ,prylosCreateUserUrl ,receptionServiceUrl , receptionServicelogin, receptionServicePassword, prylosSendApplicationUrl, prylosDesafectUserUrl, prylosApplicationID ) " 
             + @"  VALUES " 
             + @"    (@contextId, @login, @password, @clientid, @prylosCreateQuestUrl, @prylosAssignUserUrl, @prylosCreateUserUrl, @receptionServiceUrl , @receptionServicelogin, @receptionServicePassword, @prylosSendApplicationUrl, @prylosDesafectUserUrl, @prylosApplicationID ) " 
             +  "\r\n END";


            // Each placeholder in the UPDATE and the INSERT has exactly one entry here, shared by
            // both statements. Adding a column therefore means adding it to the SET list, to both
            // INSERT lists and to this array.
            VxDbParameter[] pTab = new VxDbParameter[]{
                      new VxDbParameter(VxDbType.String, "@login", this.login) ,
                      new VxDbParameter(VxDbType.String, "@password", this.password) ,
                      new VxDbParameter(VxDbType.String, "@clientid", this.clientid) ,
                      new VxDbParameter(VxDbType.String, "@prylosCreateQuestUrl", this.prylosCreateQuestUrl) ,
                      new VxDbParameter(VxDbType.String, "@prylosAssignUserUrl", this.prylosAssignUserUrl) ,
                      new VxDbParameter(VxDbType.String, "@prylosCreateUserUrl", this.prylosCreateUserUrl) ,
                      new VxDbParameter(VxDbType.String, "@contextId", contextId) ,
                      new VxDbParameter(VxDbType.String, "@receptionServiceUrl", this.receptionServiceUrl) ,
                      new VxDbParameter(VxDbType.String, "@receptionServicelogin", this.receptionServicelogin) ,
                      new VxDbParameter(VxDbType.String, "@receptionServicePassword", this.receptionServicePassword),
                      new VxDbParameter(VxDbType.String, "@prylosSendApplicationUrl", this.prylosSendApplicationUrl),
                      new VxDbParameter(VxDbType.String, "@prylosDesafectUserUrl", this.prylosDesafectUserUrl),
                      new VxDbParameter(VxDbType.String, "@prylosApplicationID", this.prylosApplicationID)
            };

            dbClient.ExecuteNonQuery(sqlStatement, pTab);
        }
        #endregion
    }
}
