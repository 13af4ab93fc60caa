/*
 * Synchronises a project's agents and questionnaire with a remote HTTP/XML service. Each public
 * operation stamps a fresh sync date and id, writes a start entry through CamiEntries, loads
 * agents through GetAgents and, for each qualifying agent, builds an XML message and posts it with
 * SendData. Results come back as ServiceProviderRetVal, where Code 0 means success. Other codes
 * are logged as error entries under the same sync id, while successes update agent flags such as
 * ProviderUserId, IsAssignedToProject or IsAppInstalled. Creation works on agents whose
 * IsAgentAtPrylos is false, while assign, unassign and send-application handle only agents where
 * it is true. The private helpers read synchDate and syncId from fields, so they must run inside a
 * public operation that has just set them.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using System.Security;
using Torrira.Common.DataAccessLayer;
using Torrira.Business.Project.CamiProject;
using Torrira.Data.Agent;
using DirectoryServer.ProjectManagement;
using DirectoryServer.CentralAdministration;
using DirectoryServer;
using System.Web.Security;

namespace Torrira.Data.Project.CamiProject
{
    /// <summary>
    /// Marked serializable so an instance can be stored and restored with its configuration; every
    /// field not marked NonSerialized must itself be serializable for that to succeed.
    /// </summary>
    [Serializable]
    public class CamiSyncManager : BaseBusinessClass
    {
        private readonly ProjectDeploymentCAMI module; //ID du projet CAMI à synchroniser
        private readonly int userId; //ID de l'utilisateur
        /// <summary>
        /// Reset by every public operation; every CamiEntries entry written during that operation
        /// shares these two values, which groups them as one run.
        /// </summary>
        private DateTime synchDate; //Date de la synchro
        private Guid syncId; //Id de la synchro
        private const bool isXmlCommandLogEnabled = true;
        /// <summary>
        /// False by default, so GetAgents uses the selected agents unless UseSample is set before
        /// an operation is called.
        /// </summary>
        private bool useSample;
        /// <summary>
        /// Holds the IsQuestionnaireSent flag that SendQuestionnaire(bool) reads to skip a resend
        /// and then overwrites with the outcome.
        /// </summary>
        private CamiAssignation camiAssignation;
        /// <summary>
        /// Supplies the target URLs, client id, application id, reception-service credentials and
        /// authentication XML nodes used in every outgoing message; built once per instance from
        /// the project container ID.
        /// </summary>
        private CamiConfig camiConfig;
        /// <summary>
        /// Starts as an empty instance so sample mode has a value even when the property is never
        /// set; it is passed on only when useSample is true.
        /// </summary>
        private RespondentsCamiFields respondentsCamiFields = new RespondentsCamiFields();

        /// <summary>
        /// Default text placed, escaped, in the text element of each send-application message;
        /// replaceable through PrylosApplicationInstallationMessage.
        /// </summary>
        private string prylosApplicationInstallationMessage = "Cami installation";

        /// <summary>
        /// Written by SendApplicationToUser and read by SendApplicationToUsers right after each
        /// call, so it reports only the latest send; being NonSerialized, it reverts to false after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private bool lastApplicationSendSucceeded;
        
        /// <summary>
        /// Constructeur
        /// </summary>
        public CamiSyncManager(ProjectDeploymentCAMI _camiModule, int _userId)
        {
            module = _camiModule;
            userId = _userId;
            // Both helpers are built from the module at construction; the container ID is cast to
            // int for CamiConfig.
            this.camiAssignation = new CamiAssignation(_camiModule);
            this.camiConfig = new CamiConfig((int)module.ProjectContainer.ID);
        }

        #region Métodos privados o internos

        /// <summary>
        /// Renvoi la liste des agents selectionnées de la synchronisation ou des Agents utilisés pour créer l'échantillons
        /// </summary>
        /// <returns></returns>
        private CamiAgents GetAgents()
        {
            // Both branches build a new CamiAgents on each call, so every operation reloads the
            // agent list; only sample mode passes the selection fields.
            if (this.useSample)
            {
                return new CamiAgents(CreateProjectDbClient(module.ProjectContainer.ID), module, userId, this.RespondentsCamiFields);
            }

            return new CamiAgents(CreateProjectDbClient(module.ProjectContainer.ID), module, userId);
        }
        /// <summary>
        /// Supprime les entrées
        /// </summary>
        public void ClearHistoric()
        {
            // Removes this module's logged entries through CamiEntries; agent flags are not
            // changed here.
            CamiEntries.ClearEntries(module);
        }

        /// <summary>
        /// Créer les agents sur la plateforme Cami Prylos
        /// </summary>
        public void CreateUsers(bool _overideCreationStats)
        {
            // A new date and id per run mean the entries written by CreateProviderUser below are
            // grouped with this start entry.
            synchDate = DateTime.Now;
            syncId = Guid.NewGuid();
            CamiEntries.InsertEntry(module, "Create agents", "", userId, synchDate, syncId);

            //Va dans la BD récuperer les agents
            foreach (ICamiAgent _agent in this.GetAgents().GetCamiAgentList())
            {
                // With the override, every listed agent is sent, even unselected or already
                // created ones; otherwise only selected agents not yet at the service qualify. For
                // example, an agent whose IsAgentAtPrylos is true is skipped unless the override
                // is passed.
                if (_overideCreationStats || (_agent.IsAgentAtPrylos == false && _agent.IsSelected))
                {
                    ServiceProviderRetVal resultCreateUser = CreateProviderUser(_agent);

                    // On success the returned user id is stored and saved with the agent. A send
                    // failure yields two error entries: one from CreateProviderUser and one here
                    // naming the agent. A -98 validation result is logged only here, with its
                    // explanation.
                    if (resultCreateUser.Code == 0)
                    {
                        _agent.ProviderUserId = resultCreateUser.UserId;
                        _agent.Save();
                    }
                    else
                    {
                        CamiEntries.InsertEntry(module, "Error Creating User(Agent) " + _agent.UserName, resultCreateUser.Explanation, userId, synchDate, syncId);
                    }
                }
            }
        }

        /// <summary>
        /// Associer les agents dans Cami Prylos
        /// </summary>
        public void AssignUsers(bool _overideAssignementStats)
        {
            synchDate = DateTime.Now;
            syncId = Guid.NewGuid();
            CamiEntries.InsertEntry(module, "Assign agents", "", userId, synchDate, syncId);

            foreach (ICamiAgent _agent in this.GetAgents().GetCamiAgentList())
            {

                // Without the override, only agents already at the service and not yet assigned
                // qualify; the selection check below applies in both cases, so unselected agents
                // are never assigned.
                if (_overideAssignementStats || (_agent.IsAgentAtPrylos && _agent.IsAssignedToProject == false))
                {
                    //Si les agents sont sélectionnées dans la présynchro
                    if (_agent.IsSelected)
                    {
                        //Construit la commande XML pour associer l'agent au projet dans Cami
                        StringBuilder xmlCommand = new StringBuilder();
                        // One message is posted per agent, so the users list holds at most one
                        // user.
                        xmlCommand.Append(GetXmlHeader());
                        xmlCommand.Append("\r\n<message>\r\n");
                        xmlCommand.Append(camiConfig.GetXMLAuthenticationNodeTorriraApi());
                        xmlCommand.Append("  <users>\r\n ");

                        // When the override lets through an agent that is not at the service, no
                        // user element is added and the message is still posted with an empty
                        // list.
                        if (_overideAssignementStats || _agent.IsAssignedToProject == false)
                        {
                            if (_agent.IsAgentAtPrylos)
                            {                               
                                xmlCommand.Append("    <user>" + _agent.ProviderUserId.ToString() + "</user>\r\n");
                            }
                        }

                        xmlCommand.Append("  </users>\r\n ");
                        // The survey id is the module ID, the same value sent as projectid when
                        // the questionnaire is created.
                        xmlCommand.Append("  <survey>" + module.ID.ToString() + "</survey>\r\n");
                        xmlCommand.Append("\r\n</message>");

                        ServiceProviderRetVal resultAssignUsers = SendData(xmlCommand.ToString(), camiConfig.PrylosAssignUserUrl);

                        // The flag is written on both outcomes, so a failed forced assignment
                        // clears an earlier true value.
                        if (resultAssignUsers.Code == 0)
                        {
                            _agent.IsAssignedToProject = true;
                            CamiEntries.InsertEntry(module, "agent: " + _agent.UserName + " is assigned successfully", "", userId, synchDate, syncId);
                        }
                        else
                        {
                            _agent.IsAssignedToProject = false;
                            CamiEntries.InsertEntry(module, "Error assigning agent: " + _agent.UserName, resultAssignUsers.Explanation, userId, synchDate, syncId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// desassigner les agents dans Cami Prylos
        /// </summary>
        public void UnAssignUsers(bool _overideAssignementStats)
        {
            synchDate = DateTime.Now;
            syncId = Guid.NewGuid();
            CamiEntries.InsertEntry(module, "UnAssign agents", "", userId, synchDate, syncId);

            foreach (ICamiAgent _agent in this.GetAgents().GetCamiAgentList())
            {
                // Mirrors AssignUsers: without the override, only assigned agents at the service
                // qualify, and unselected agents are skipped either way.
                if (_overideAssignementStats || (_agent.IsAgentAtPrylos && _agent.IsAssignedToProject == true))
                {
                    //Si les agents sont sélectionnées dans la présynchro
                    if (_agent.IsSelected)
                    {
                        //Construit la commande XML pour désassocier l'agent au projet dans Cami
                        StringBuilder xmlCommand = new StringBuilder();
                        xmlCommand.Append(GetXmlHeader());
                        xmlCommand.Append("\r\n<message>\r\n");
                        xmlCommand.Append(camiConfig.GetXMLAuthenticationNodeTorriraApi());
                        xmlCommand.Append("  <users>\r\n ");

                        if (_overideAssignementStats || _agent.IsAssignedToProject == true)
                        {
                            if (_agent.IsAgentAtPrylos && _agent.IsSelected)
                            {
                                xmlCommand.Append("    <user>" + _agent.ProviderUserId.ToString() + "</user>\r\n");
                            }
                        }

                        xmlCommand.Append("  </users>\r\n ");
                        xmlCommand.Append("  <survey>" + module.ID.ToString() + "</survey>\r\n");
                        xmlCommand.Append("\r\n</message>");

                        // Same message shape as assignment; only the target URL,
                        // PrylosDesafectUserUrl, differs.
                        ServiceProviderRetVal resultDesassignUsers = SendData(xmlCommand.ToString(), camiConfig.PrylosDesafectUserUrl);

                        // On failure IsAssignedToProject keeps its value, unlike AssignUsers,
                        // which resets it; the error entry also records the numeric code.
                        if (resultDesassignUsers.Code == 0)
                        {
                            _agent.IsAssignedToProject = false;
                            CamiEntries.InsertEntry(module, "Agent: " + _agent.UserName + " is unassigned successfully", "", userId, synchDate, syncId);
                        }
                        else
                        {
                            CamiEntries.InsertEntry(module, "Error Unassigning agent: " + _agent.UserName, "Error Code =" + resultDesassignUsers.Code.ToString() + " " + resultDesassignUsers.Explanation, userId, synchDate, syncId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Envoi l'application aux Agents
        /// </summary>
        public void SendApplicationToUsers(bool _overideApplicationStatus)
        {
            synchDate = DateTime.Now;
            syncId = Guid.NewGuid();
            CamiEntries.InsertEntry(module, "SendApplication To agents", "", userId, synchDate, syncId);

            foreach (ICamiAgent _agent in this.GetAgents().GetCamiAgentList())
            {
                // No override bypasses these two checks: only selected agents already at the
                // service are sent the application, and the override ignores only IsAppInstalled.
                if (_agent.IsAgentAtPrylos)
                {
                    if (_agent.IsSelected)
                    {

                        if (_overideApplicationStatus || _agent.IsAppInstalled == false)
                        {
                            // The helper returns nothing, so success is read from
                            // lastApplicationSendSucceeded immediately after the call, before the
                            // next agent overwrites it.
                            this.SendApplicationToUser(_agent.UserName, _agent.CamiPhoneNumber, _agent.CamiCountryId);
                            if (this.lastApplicationSendSucceeded)
                            {
                                _agent.IsAppInstalled = true;
                                _agent.Save();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Envoi le questionnaire
        /// </summary>
        public void SendQuestionnaire(bool _overideQuestionnaireStatus)
        {
            // The date and id are set even when nothing is sent; the private overload then uses
            // them for its entries, and no start entry is written here.
            synchDate = DateTime.Now;
            syncId = Guid.NewGuid();

            // Skips the send when the assignation records the questionnaire as already sent,
            // unless the override is passed.
            if (_overideQuestionnaireStatus || !this.camiAssignation.IsQuestionnaireSent)
            {
                ServiceProviderRetVal result = SendQuestionnaire();
                // True only for code 0; a failed forced resend sets the flag back to false.
                this.camiAssignation.IsQuestionnaireSent = (result.Code == 0);
            }
        }

        /// <summary>
        /// propriété indiquant si on doit utiliser les
        /// agents sélectionnées ou l'échantillon de la classe des champs 
        /// de sélection
        /// </summary>
        public bool UseSample
        {
            get { return this.useSample; }
            set { this.useSample = value; }
        }

        /// <summary>
        /// propriete référençant les champs de sélection
        /// Si on utilise les champs de sélection pour selectionner les agents
        /// au sein de l'application
        /// </summary>
        public RespondentsCamiFields RespondentsCamiFields
        {
            get { return respondentsCamiFields; }
            set { respondentsCamiFields = value; }
        }

        /// <summary>
        /// Message indiquant le lien de télechargmeent de l'appli sur 
        /// le composant de messagerie utilisé
        /// </summary>
        public string PrylosApplicationInstallationMessage
        {
            get { return this.prylosApplicationInstallationMessage; }
            set { this.prylosApplicationInstallationMessage = value; }
        }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Envoi les données
        /// </summary>
        private static ServiceProviderRetVal SendData(string _xmlMessage, string _targetUrl)
        {
            // Every exception from building, sending or reading is caught and returned as code -99
            // with message and stack trace, so callers always receive a result object and log its
            // Explanation.
            try
            {
                //Convertit la chaine envoyée en octets UTF-8
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_xmlMessage);

                //Requete HTTP vers le serveur 
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(new Uri(_targetUrl));
                req.Method = "POST";

                req.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the UTF-8 byte count, not the character count. For example, "é"
                // is one char but two bytes, so a 10-character message with one "é" declares 11.
                req.ContentLength = bytes.Length;
                System.IO.Stream os = req.GetRequestStream();
                os.Write(bytes, 0, bytes.Length);
                // The request stream is closed before GetResponse, so the body is complete when
                // the response is requested.
                os.Close();

                StringBuilder sb = new StringBuilder();
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                System.IO.Stream responseStream = resp.GetResponseStream();
                StreamReader sr = new StreamReader(responseStream);
                char[] buffer = new char[256];

                // Reads the reply in 256-char chunks until Read returns 0; a 600-char reply
                // arrives as 256, 256 and 88 characters, then 0 ends the loop.
                int count = sr.Read(buffer, 0, 256);
                while (count > 0)
                {
                    string outputData = new string(buffer, 0, count);
                    sb.Append(outputData);
                    count = sr.Read(buffer, 0, 256);
                }
                sr.Close();
                responseStream.Close();
                resp.Close();
                // ServiceProviderRetVal turns the reply text into Code and Explanation; callers
                // treat Code 0 as success.
                return new ServiceProviderRetVal(sb);
            }
            catch (Exception ex)
            {
                return new ServiceProviderRetVal(-99, ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Envoi le questionnaire sur la plateforme Cami Prylos
        /// </summary>
        private ServiceProviderRetVal SendQuestionnaire()
        {
            // Logged under the sync id set by the public SendQuestionnaire, which must run first.
            CamiEntries.InsertEntry(module, "Send Questionnaire", "", userId, synchDate, syncId);

            // The questionnaire's LastActionDateTime page property is sent, escaped, as the
            // version element below.
            string version = GetWorkingDirectoryServer().GetItemPageProperties(module.ProjectContainer.QuestionnaireId, 10014u)["LastActionDateTime", ""]; // Version of the questionnaire
            QueFileManager queFileManager = new QueFileManager((uint)userId);
            // The questionnaire body comes pre-built as XML and is appended unescaped inside
            // createsurvey, after the response-service block.
            string messageXML = queFileManager.ExportQuestionnaireToXML((int)module.ProjectContainer.QuestionnaireId);
            StringBuilder xmlCommand = new StringBuilder();
            xmlCommand.Append(GetXmlHeader());
            xmlCommand.Append("\r\n");
            xmlCommand.Append("<createsurvey>\r\n");
            xmlCommand.Append(camiConfig.GetXMLAuthenticationNodeTorriraApi());
            xmlCommand.Append("  <version>" + SecurityElement.Escape(version) + "</version>\r\n"); //Ajout de la version du questionnaire
            xmlCommand.Append("  <projectid>" + module.ID.ToString() + "</projectid>\r\n");
            xmlCommand.Append("  <projectname>" + SecurityElement.Escape(module.Name) + "</projectname>\r\n");
            xmlCommand.Append("  <responseservice>\r\n");
            // Reception-service URL, login, password and context are each escaped, so characters
            // such as & or < in a password are sent as entities.
            xmlCommand.Append("    <responseserviceurl>" + SecurityElement.Escape(camiConfig.ReceptionServiceUrl) + "</responseserviceurl>\r\n");
            xmlCommand.Append("    <responseserviceusername>" + SecurityElement.Escape(camiConfig.ReceptionServicelogin) + "</responseserviceusername>\r\n");
            xmlCommand.Append("    <responseservicepassword>" + SecurityElement.Escape(camiConfig.ReceptionServicePassword) + "</responseservicepassword>\r\n");
            xmlCommand.Append("    <responseservicecontext>" + SecurityElement.Escape(camiConfig.Context) + "</responseservicecontext>\r\n");
            xmlCommand.Append("  </responseservice>\r\n");
            xmlCommand.Append(messageXML);
            xmlCommand.Append("\r\n");
            xmlCommand.Append("</createsurvey>");
            ServiceProviderRetVal resultCreateQuest = SendData(xmlCommand.ToString(), camiConfig.PrylosCreateQuestUrl);

            if (resultCreateQuest.Code == 0)
            {
                CamiEntries.InsertEntry(module, "Questionnaire successfully sent", "", userId, synchDate, syncId);
            }
            else
            {
                CamiEntries.InsertEntry(module, "Error sending questionnaire", "Prylos Service Error:" + resultCreateQuest.Code.ToString() + " " + resultCreateQuest.Explanation, userId, synchDate, syncId);
            }

            return resultCreateQuest;
        }

        /// <summary>
        /// Entête XML indiquant l'encodage UTF-8 et la version de l'xml
        /// </summary>
        private static string GetXmlHeader()
        {
            // Declares UTF-8, matching the encoding SendData uses to turn the message into bytes.
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        }

        /// <summary>
        /// Créer un utilisateur sur Cami
        /// </summary>
        private ServiceProviderRetVal CreateProviderUser(ICamiAgent _agent)
        {
            CamiEntries.InsertEntry(module, "Create User(Agent) " + _agent.UserName, "", userId, synchDate, syncId);

            // Checks run in this order, and the first missing value returns -98 without any
            // request; by then only the start entry above has been written, and CreateUsers logs
            // the explanation. Whitespace-only values count as missing, for example a Password of
            // two spaces.
            if (_agent.Id == null || _agent.Id.Trim().Length == 0) return new ServiceProviderRetVal(-98, "User have missing ID");
            if (_agent.UserName == null || _agent.UserName.Trim().Length == 0) return new ServiceProviderRetVal(-98, "User have missing LoginName");
            if (_agent.Password == null || _agent.Password.Trim().Length == 0) return new ServiceProviderRetVal(-98, "User have missing Password");
            if (_agent.Language == null || _agent.Language.Trim().Length == 0) return new ServiceProviderRetVal(-98, "User have missing Language Code");

            StringBuilder sb = new StringBuilder();

            sb.Append(GetXmlHeader());
            sb.Append("\r\n<!DOCTYPE message SYSTEM \"http://prod.prylos.com/services/httpxml/createUser.dtd\" >");
            sb.Append("\r\n<message>\r\n");
            // User creation and application sending use the base authentication node, while
            // assign, unassign and questionnaire messages use the API node.
            sb.Append(camiConfig.GetXMLAuthenticationNodeBase());
            sb.Append("  <clientId>" + SecurityElement.Escape(camiConfig.Clientid) + "</clientId>\r\n");
            sb.Append("  <propertyValue>\r\n");
            sb.Append("    <name>FirstName</name>\r\n");
            sb.Append("    <value>" + SecurityElement.Escape(_agent.FirstName) + "</value>\r\n");
            sb.Append("    <type>text</type>\r\n");
            sb.Append("  </propertyValue>\r\n");
            sb.Append("  <propertyValue>\r\n");
            sb.Append("    <name>LastName</name>\r\n");
            sb.Append("    <value>" + SecurityElement.Escape(_agent.LastName) + "</value>\r\n");
            sb.Append("    <type>text</type>\r\n");
            sb.Append("  </propertyValue>\r\n");
            sb.Append("  <propertyValue>\r\n");
            sb.Append("    <name>Login</name>\r\n");
            sb.Append("    <value>" + SecurityElement.Escape(_agent.UserName) + "</value>\r\n");
            sb.Append("    <type>text</type>\r\n");
            sb.Append("  </propertyValue>\r\n");
            sb.Append("  <propertyValue>\r\n");
            sb.Append("    <name>Password</name>\r\n");
            sb.Append("    <value>" + SecurityElement.Escape(_agent.Password) + "</value>\r\n");
            sb.Append("    <type>password</type>\r\n");
            sb.Append("  </propertyValue>\r\n");
            sb.Append("  <propertyValue>\r\n");
            sb.Append("    <name>resRespondent</name>\r\n");
            //When Respondent ID is sent empty CAMI API will generate ID automatically.
            if (_agent is CamiAgent)
            {
                sb.Append("    <value></value>\r\n");
            }
            else
            {
                // Other ICamiAgent implementations send a prefixed id: an Id of "42" gives
                // "AGENT_42".
                sb.Append("    <value>AGENT_" + SecurityElement.Escape(_agent.Id) + "</value>\r\n");
            }
            sb.Append("    <type>text</type>\r\n");
            sb.Append("  </propertyValue>\r\n");
            sb.Append("  <language>" + SecurityElement.Escape(_agent.Language) + "</language>\r\n");
            sb.Append("\r\n</message>");

            ServiceProviderRetVal resultCreateUser = SendData(sb.ToString(), camiConfig.PrylosCreateUserUrl);

            if (resultCreateUser.Code == 0)
            {
                CamiEntries.InsertEntry(module, "Successfully Created User(Agent)", "", userId, synchDate, syncId);
            }
            else
            {
                CamiEntries.InsertEntry(module, "Error creating User(Agent)", resultCreateUser.Explanation, userId, synchDate, syncId);
            }
            return resultCreateUser;
        }

        /// <summary>
        /// Envoi l'application à un agent
        /// </summary>
        private void SendApplicationToUser(string _agentName, string _phoneNumber, string _countryId)
        {
            Random random = new Random();
            // Random.Next excludes its upper bound, so the key lies between 0 and 2147483646.
            int randomNumber = random.Next(0, int.MaxValue);

            CamiEntries.InsertEntry(module, "Send Application to agent " + _agentName, "", userId, synchDate, syncId);

            StringBuilder xmlCommand = new StringBuilder();
            xmlCommand.Append(GetXmlHeader());
            xmlCommand.Append("\r\n<message>\r\n");
            xmlCommand.Append(camiConfig.GetXMLAuthenticationNodeBase());
            // Phone number and country id come from the agent record, escaped before insertion.
            xmlCommand.Append("   <destination>" + SecurityElement.Escape(_phoneNumber) + "</destination>\r\n");
            xmlCommand.Append("   <country>" + SecurityElement.Escape(_countryId) + "</country>\r\n");
            xmlCommand.Append("   <appid>" + SecurityElement.Escape(camiConfig.PrylosApplicationID) + "</appid>\r\n");
            xmlCommand.Append("   <text>" + SecurityElement.Escape(this.prylosApplicationInstallationMessage) + "</text>\r\n");
            xmlCommand.Append("   <key>" + randomNumber.ToString() + "</key>\r\n");
            xmlCommand.Append("   <incompatiblewappushdevice>true</incompatiblewappushdevice>\r\n");
            xmlCommand.Append("</message>");

            ServiceProviderRetVal resultSend = SendData(xmlCommand.ToString(), camiConfig.PrylosSendApplicationUrl);
            // Stored before logging so SendApplicationToUsers can read the outcome after this
            // method returns.
            this.lastApplicationSendSucceeded = (resultSend.Code == 0);
            if (resultSend.Code == 0)
            {
                CamiEntries.InsertEntry(module, "Application sent with success User(Agent)", "", userId, synchDate, syncId);
            }
            else
            {
                CamiEntries.InsertEntry(module, "Error sending the application(Agent)", "Prylos Error:" + resultSend.Code.ToString() + " " + resultSend.Explanation, userId, synchDate, syncId);
            }
        }

        /// <summary>
        /// Enregistre la commande dans le LOG xml C:\CamiCommands.LOG
        /// </summary>
        private void LogXmlCommand(string _xmlCommand)
        {
            // Any failure while writing is swallowed, so a logging problem never interrupts the
            // caller.
            try
            {
                // Each entry is framed by a dashed banner with the local send time, followed by
                // the command text and blank lines.
                string logEntry = "\r\n\r\n---------------------------------------------------\r\n Command Sent: " + DateTime.Now.ToString() + "\r\n---------------------------------------------------\r\n" + _xmlCommand + "\r\n\r\n\r\n";
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(logEntry);

                // Append mode creates the file when absent and keeps earlier commands, adding each
                // new entry at the end.
                FileStream _fs = File.Open("C:\\CamiCommands.LOG", FileMode.Append);
                BinaryWriter _bw = new BinaryWriter(_fs);
                _bw.Write(bytes, 0, bytes.Length);
                _bw.Close();
                _fs.Close();
            }
            catch
            {
            }
        }

        #endregion
    }
}
