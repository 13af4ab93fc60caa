using System;
using DirectoryServer;
using DirectoryServer.ProjectManagement;
using Torrira.Common.Collections;
using Torrira.Common.DataAccessLayer;
using Torrira.Data.Project.CamiProject;

namespace Torrira.Data.Agent
{
    /// <summary>
    /// An agent of a CAMI module: a directory user. Its name comes from the user; its password,
    /// language, phone, country, platform account and whether the application is installed are
    /// fields of the user's page, written back by Save; its assignment to the module is kept by
    /// CamiAssignation.
    /// </summary>
    [Serializable]
    public class CamiAgent : BaseBusinessClass, ICamiAgent
    {
        private readonly VxDbClient client;
        private readonly ProjectDeploymentCAMI module;
        private readonly int agentId;
        private readonly IVxUser user;
        private readonly SortedListEx fields;

        public CamiAgent(VxDbClient _client, ProjectDeploymentCAMI _module, int _agentId)
        {
            client = _client;
            module = _module;
            agentId = _agentId;
            DirectoryServerClient dirSrv = GetWorkingDirectoryServer();
            user = dirSrv.GetUser((uint)_agentId);
            fields = dirSrv.GetItemPageProperties((uint)_agentId, PageType.User);
            IsSelected = true;
        }

        private string GetField(string _name)
        {
            return (fields[_name] as string) ?? "";
        }

        public string Id { get { return agentId.ToString(); } }
        public string UserName { get { return user == null ? "" : user.Name; } }
        public string FirstName { get { return user == null ? "" : ((VxUser)user).FirstName; } }
        public string LastName { get { return user == null ? "" : ((VxUser)user).LastName; } }
        public string Password { get { return GetField("Password"); } }
        public string Language { get { return GetField("Language"); } }
        public string CamiPhoneNumber { get { return GetField("CamiPhoneNumber"); } set { fields["CamiPhoneNumber"] = value; } }
        public string CamiCountryId { get { return GetField("CamiCountryId"); } set { fields["CamiCountryId"] = value; } }

        public int ProviderUserId
        {
            get
            {
                int id;
                return int.TryParse(GetField("CamiProviderUserId"), out id) ? id : -1;
            }
            set { fields["CamiProviderUserId"] = value.ToString(); }
        }

        public bool IsAgentAtPrylos { get { return ProviderUserId != -1; } }

        /// <summary>
        /// Chosen for the synchronisation; every agent is, until a caller says otherwise.
        /// </summary>
        public bool IsSelected { get; set; }

        public bool IsAppInstalled
        {
            get { return GetField("CamiAppInstalled") == "1"; }
            set { fields["CamiAppInstalled"] = value ? "1" : "0"; }
        }

        public bool IsAssignedToProject
        {
            get { return new CamiAssignation(module).IsMarkAsSync(Id); }
            set
            {
                if (value)
                    new CamiAssignation(module).MarkAsSync(Id);
                else
                    new CamiAssignation(module).UnMarkAsSync(Id);
            }
        }

        /// <summary>
        /// Writes the platform fields to the user's page.
        /// </summary>
        public void Save()
        {
            DirectoryServerClient dirSrv = GetWorkingDirectoryServer();
            if (dirSrv.StartModification((uint)agentId) != 0)
                throw new InvalidOperationException("The user " + agentId + " can't be modified now.");
            foreach (string name in new string[] { "CamiPhoneNumber", "CamiCountryId", "CamiProviderUserId", "CamiAppInstalled" })
                dirSrv.SetStringItemPageField((uint)agentId, PageType.User, name, GetField(name));
            dirSrv.StopModification((uint)agentId, true);
        }
    }
}
