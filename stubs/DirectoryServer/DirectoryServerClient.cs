// Stand-in for the directory server's client library (the server and its protocol can't be had
// here): a session on the directory kept by DirectoryStore. Items are read and written there; a
// wrong password is refused; licence flags are never served.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Torrira.Common.Business;
using Torrira.Common.Collections;
using Torrira.Common.DataAccessLayer;
using static DirectoryServer.DirectoryStore;

namespace DirectoryServer
{
    [Serializable]
    public class DirectoryServerClient
    {
        // page kinds that mark SQL servers, the SQL placement of projects and telephony servers
        private const uint SqlServerPage = 10020;
        private const uint InterviewerFieldPage = 10021;
        private const uint ProntoPage = 10022;

        private static readonly List<WeakReference> m_sessions = new List<WeakReference>();
        private static readonly Dictionary<uint, string> m_modifications = new Dictionary<uint, string>();

        private string m_userName;
        private uint m_userId;
        private uint m_companyId;
        private bool m_system;
        private string m_sessionGuid;
        [NonSerialized]
        private IntPtr m_sessionHandle;

        [field: NonSerialized]
        public event DS_ItemMessageEventHandlerAdv OnItemMessageAdv;

        /// <summary>
        /// Opens the session; false when the context or user is unknown or the password is wrong.
        /// The system context also takes the dynamic logins of DirSrvLoginInfoGenerator.
        /// </summary>
        public bool Login(string _userName, string _context, string _password)
        {
            bool system = string.Compare(_context, DirSrvLoginInfoGenerator.SystemContext, true) == 0;
            XElement context = system ? Find(1) : All.FirstOrDefault(e => IsCompany(e) && string.Compare(Name(e), _context, true) == 0);
            XElement user = context == null ? null : context.Descendants("Item").FirstOrDefault(e => e.Attribute("Ref") == null && Type(e) == (uint)ItemType.User && Name(e) == _userName);
            bool dynamicLogin = system && user == null && _userName.EndsWith("." + SystemInformation.ComputerName) && _password == DirSrvLoginInfoGenerator.GetDynamicPwdForUserID(_userName);
            if (!dynamicLogin && (user == null || Field(user, PageType.User, "Password") != _password))
            {
                return false;
            }
            m_userName = _userName;
            m_userId = Id(user);
            m_companyId = Id(context);
            m_system = system;
            m_sessionGuid = Guid.NewGuid().ToString();
            lock (m_sessions)
            {
                m_sessions.Add(new WeakReference(this));
            }
            return true;
        }

        public string UserName
        {
            get { return m_userName; }
        }

        /// <summary>
        /// The name of the working company.
        /// </summary>
        public string Context
        {
            get { return Name(Find(m_companyId)); }
        }

        public uint WorkingCompanyId
        {
            get { return m_companyId; }
        }

        public bool IsUserAdministrator
        {
            get { return m_system || Groups().Any(g => Name(g) == "Administrators"); }
        }

        internal bool IsSuperAdministrator
        {
            get { return m_system; }
        }

        /// <summary>
        /// The connection string of the primary SQL server's system database.
        /// </summary>
        public string SqlConnectionString
        {
            get
            {
                IVxSQLServer server = GetPrimarySqlServer();
                return server == null ? null : server.SqlServer.GetConnectionString(server.SystemDatabase, true);
            }
        }

        public IntPtr SessionHandle
        {
            get
            {
                if (m_sessionHandle == IntPtr.Zero)
                {
                    m_sessionHandle = GCHandle.ToIntPtr(GCHandle.Alloc(this, GCHandleType.Weak));
                }
                return m_sessionHandle;
            }
        }

        public string GetSessionGuid()
        {
            return m_sessionGuid;
        }

        /// <summary>
        /// The groups of the session's user: those above the user or above an alias of it.
        /// </summary>
        private IEnumerable<XElement> Groups()
        {
            XElement user = Find(m_userId);
            return All.Where(e => user != null && Target(e) == user).SelectMany(e => e.Ancestors("Item").TakeWhile(g => Type(g) == (uint)ItemType.UserGroup)).ToList();
        }

        /// <summary>
        /// The rights given to the session's user or its groups on an item or an item above it.
        /// </summary>
        internal IEnumerable<XElement> RightsOn(uint _itemId)
        {
            XElement item = Find(_itemId);
            if (item == null || m_userId == 0)
            {
                return new XElement[0];
            }
            List<uint> holders = Groups().Select(g => Id(g)).ToList();
            holders.Add(m_userId);
            return item.AncestorsAndSelf("Item").Elements("Right").Where(r => holders.Contains((uint)r.Attribute("To"))).ToList();
        }

        private static bool IsCompany(XElement _item)
        {
            return Type(_item) == (uint)ItemType.Company;
        }

        private static bool IsUser(XElement _item)
        {
            return _item != null && Type(_item) == (uint)ItemType.User;
        }

        /// <summary>
        /// The items under an item (aliases taken for the items they refer to) of a type, with a
        /// page of a kind and page type, a name and the active state; 0, null and false match all.
        /// </summary>
        private static IEnumerable<XElement> Query(uint _itemId, uint _type, uint _kind, bool _recursive, uint _pageType, string _name, bool _active)
        {
            return Below(_itemId, _recursive).Where(e => Target(e) != null).Where(e =>
            {
                XElement item = Target(e);
                return (_type == 0 || Type(item) == _type) && (string.IsNullOrEmpty(_name) || string.Compare(Name(item), _name, true) == 0)
                    && (!_active || State(item) == (uint)DirSrvCDLL.ItemState.Active)
                    && (_kind == 0 && _pageType == 0 || item.Elements("Page").Any(p => (_kind == 0 || (uint)p.Attribute("Kind") == _kind) && (_pageType == 0 || ((uint?)p.Attribute("Type") ?? 0) == _pageType)));
            });
        }

        public VoxDataList GetDataListFromItemID(uint _itemId, uint _type, uint _kind, bool _recursive)
        {
            return List(Query(_itemId, _type, _kind, _recursive, 0, null, false));
        }

        public VoxDataList GetDataListFromItemID(uint _itemId, uint _type, uint _kind, bool _recursive, uint _pageType)
        {
            return List(Query(_itemId, _type, _kind, _recursive, _pageType, null, false));
        }

        public VoxDataList GetDataListFromItemID(uint _itemId, uint _type, uint _kind, bool _recursive, uint _pageType, string _name, bool _active)
        {
            return List(Query(_itemId, _type, _kind, _recursive, _pageType, _name, _active));
        }

        /// <summary>
        /// The items below an item whose page of the kind has the field given as "name=value".
        /// </summary>
        public DirectoryDataList GetDataListFromItemID(uint _itemId, uint _type, uint _kind, string advanced)
        {
            string[] condition = advanced.Split(new char[] { '=' }, 2);
            return new DirectoryDataList(List(Query(_itemId, _type, _kind, true, 0, null, false).Where(e => string.Compare(Field(Target(e), _kind, condition[0]), condition[1], true) == 0)).Table);
        }

        /// <summary>
        /// The groups below a context with a page of one of the kinds, less the excluded ids; the
        /// group filter and the two texts are not used here.
        /// </summary>
        public DirectoryDataList GetGroupListItemDescByAdvanced(uint _contextId, uint[] _kinds, uint _groupFilter, uint[] _excludedIds, string _text1, string _text2)
        {
            return new DirectoryDataList(List(Below(_contextId, true).Where(e => _kinds.Any(k => Page(e, k) != null) && !_excludedIds.Contains(Id(e)))).Table);
        }

        public DirectoryDataList GetCompanies()
        {
            return new DirectoryDataList(List(All.Where(IsCompany)).Table);
        }

        public IVoxDataList GetUsers(uint _groupId)
        {
            return List(Below(_groupId, false).Where(e => e.Attribute("Ref") == null && IsUser(e)));
        }

        public IVoxDataList GetUsersAlias(uint _groupId)
        {
            return List(Below(_groupId, false).Where(e => e.Attribute("Ref") != null && IsUser(Target(e))));
        }

        public IVoxDataList GetUserGroups(uint _groupId)
        {
            return List(Below(_groupId, false).Where(e => Type(e) == (uint)ItemType.UserGroup));
        }

        /// <summary>
        /// The agents of a project: the users it holds aliases of.
        /// </summary>
        public IVoxDataList GetAgents(uint _projectId)
        {
            return List(Below(_projectId, false).Select(e => Target(e)).Where(IsUser));
        }

        public IVoxDataList GetAllAgents()
        {
            return List(Below(m_companyId, true).Where(e => e.Attribute("Ref") == null && IsUser(e)));
        }

        /// <summary>
        /// The active CAPI modules of a company (0 = the working company).
        /// </summary>
        public IVoxDataList GetActiveProjects(int _companyId)
        {
            return GetModulesWithKinds(_companyId == 0 ? m_companyId : (uint)_companyId, new uint[] { (uint)ModuleCreationKind.Capi }, true, DirSrvCDLL.ItemState.Active);
        }

        public IVoxDataList GetModulesWithKinds(uint _groupId, uint[] _kinds, bool _recursive, DirSrvCDLL.ItemState _state)
        {
            return List(Below(_groupId, _recursive).Where(e => _kinds.Any(k => Page(e, k) != null) && State(e) == (uint)_state));
        }

        public VoxDataList GetParentCompany(uint _itemId)
        {
            return List(new XElement[] { Up(Find(_itemId), IsCompany) }.Where(e => e != null));
        }

        public uint GetParentCompanyId(uint _itemId)
        {
            return Id(Up(Find(_itemId), IsCompany));
        }

        public uint GetTopGroupWithKind(uint _companyId, uint _kind)
        {
            return Id(Below(_companyId, true).FirstOrDefault(e => Page(e, _kind) != null));
        }

        public uint GetTopGroupWithKind(int _kind)
        {
            return GetTopGroupWithKind(m_companyId, (uint)_kind);
        }

        public void SetWorkingCompanyForSelectedItem(uint _itemId)
        {
            XElement company = Up(Find(_itemId), IsCompany);
            if (company != null)
            {
                m_companyId = Id(company);
            }
        }

        public DirectoryItem GetItem(uint _itemId)
        {
            return Find(_itemId) == null ? null : new DirectoryItem(this, _itemId);
        }

        public uint GetItemParentId(uint _itemId)
        {
            XElement item = Find(_itemId);
            return item == null ? 0 : ParentId(item);
        }

        public uint GetAliasReferenceId(uint _itemId)
        {
            XElement item = Find(_itemId);
            return item == null ? _itemId : Id(Target(item));
        }

        public uint GetItemIdByName(uint _parentId, uint _type, uint _kind, uint _pageType, string _name)
        {
            XElement item = Query(_parentId, _type, _kind, true, _pageType, _name, false).FirstOrDefault();
            return item == null ? 0 : Id(Target(item));
        }

        public DirSrvCDLL.ItemState GetItemState(uint _itemId)
        {
            return (DirSrvCDLL.ItemState)State(Find(_itemId));
        }

        public void SetItemState(uint _itemId, DirSrvCDLL.ItemState _state)
        {
            Find(_itemId).SetAttributeValue("State", (uint)_state);
            Save();
        }

        public uint GetItemPageState(uint _itemId, uint _kind)
        {
            XElement page = Page(Find(_itemId), _kind);
            return page == null ? 0 : (uint?)page.Attribute("State") ?? 0;
        }

        /// <summary>
        /// The fields of a page. The licence flag IP48 is left out: this stand-in grants no licence.
        /// </summary>
        public SortedListEx GetItemPageProperties(uint _itemId, uint _kind)
        {
            SortedListEx properties = new SortedListEx();
            XElement page = Page(Find(_itemId), _kind);
            foreach (XElement field in page == null ? new XElement[0] : page.Elements("Field").Where(f => (string)f.Attribute("Name") != "IP48"))
            {
                properties[(string)field.Attribute("Name")] = field.Value;
            }
            return properties;
        }

        /// <summary>
        /// Reserves an item for changes: 0, or 1 when another session holds it, 2 when it is unknown.
        /// </summary>
        public uint StartModification(uint _itemId)
        {
            lock (m_modifications)
            {
                string holder;
                if (Find(_itemId) == null)
                {
                    return 2;
                }
                if (m_modifications.TryGetValue(_itemId, out holder) && holder != m_sessionGuid)
                {
                    return 1;
                }
                m_modifications[_itemId] = m_sessionGuid;
                return 0;
            }
        }

        public void StopModification(uint _itemId)
        {
            StopModification(_itemId, true);
        }

        /// <summary>
        /// Ends the changes of an item; they are written to the directory file when made.
        /// </summary>
        public void StopModification(uint _itemId, bool _changed)
        {
            lock (m_modifications)
            {
                m_modifications.Remove(_itemId);
            }
            if (_changed)
            {
                Save();
            }
        }

        public void SetStringItemPageField(uint _itemId, uint _kind, string _field, string _value)
        {
            SetField(Find(_itemId), _kind, _field, _value);
        }

        /// <summary>
        /// Writes a setting of a server in the page of its category; 1 when the value changed.
        /// </summary>
        public uint WriteServerSettings(uint _serverId, uint _category, string _key, string _value)
        {
            return SetField(Find(_serverId), _category, _key, _value) ? 1u : 0u;
        }

        public DirectoryItem GetServerByName(string _name)
        {
            return GetItem(Id(All.FirstOrDefault(e => Type(e) == (uint)KIND.KIND_MACHINE && Name(e) == _name)));
        }

        /// <summary>
        /// Adds a server item with a page of the kind under an item; its id.
        /// </summary>
        public uint CreateServerItem(int _kind, uint _parentId, string _name)
        {
            XElement server = Add(_parentId, (uint)KIND.KIND_MACHINE, _name);
            server.Add(new XElement("Page", new XAttribute("Kind", _kind)));
            Save();
            return Id(server);
        }

        /// <summary>
        /// Sends a message about an item to every open session.
        /// </summary>
        public void BroadcastEvent(uint _itemId, uint _category, uint _eventType, string _message)
        {
            List<DirectoryServerClient> sessions;
            lock (m_sessions)
            {
                m_sessions.RemoveAll(s => !s.IsAlive);
                sessions = m_sessions.Select(s => s.Target as DirectoryServerClient).Where(s => s != null).ToList();
            }
            foreach (DirectoryServerClient session in sessions)
            {
                DS_ItemMessageEventHandlerAdv handler = session.OnItemMessageAdv;
                if (handler != null)
                {
                    handler(session, new Event(_itemId, m_userName, _message));
                }
            }
        }

        public IVxUser GetUser(uint _userId)
        {
            XElement user = Find(_userId);
            if (user == null || !IsUser(Target(user)))
            {
                return null;
            }
            VxUser result = new VxUser();
            result.Load(this, _userId);
            return result;
        }

        public IVxUser GetSessionUser()
        {
            return m_userId == 0 ? new VxUser(m_userName) : GetUser(m_userId);
        }

        private static VxSQLServer SqlServer(string _serverId)
        {
            XElement server = _serverId == null ? null : Find((uint)Int(_serverId));
            return server == null || Page(server, SqlServerPage) == null ? null : new VxSQLServer(Page(server, SqlServerPage));
        }

        /// <summary>
        /// The SQL server marked Primary, else the first one.
        /// </summary>
        public IVxSQLServer GetPrimarySqlServer()
        {
            XElement server = All.Where(e => Page(e, SqlServerPage) != null).OrderBy(e => Flag(Field(e, SqlServerPage, "Primary")) ? 0 : 1).FirstOrDefault();
            return server == null ? null : SqlServer(Id(server).ToString());
        }

        /// <summary>
        /// The SQL placement of a project, kept on it or on the nearest item above; its SQL server
        /// is the primary one unless named.
        /// </summary>
        public IVxInterviewerField GetInterviewerField(uint _projectId)
        {
            XElement holder = Up(Find(_projectId), e => Page(e, InterviewerFieldPage) != null);
            if (holder == null)
            {
                return null;
            }
            IVxSQLServer server = SqlServer(Field(holder, InterviewerFieldPage, "SQLServer")) ?? GetPrimarySqlServer();
            return new VxInterviewerField(Id(holder), server, Flag(Field(holder, InterviewerFieldPage, "ReplicationEnabled")), SqlServer(Field(holder, InterviewerFieldPage, "ReplicationSQLServer")));
        }

        public IVxProject GetProject(uint _projectId)
        {
            XElement project = Find(_projectId);
            return project == null ? null : new VxProject(project);
        }

        public IVxQuestionnaire GetQuestionnaire(uint _questionnaireId)
        {
            XElement questionnaire = Find(_questionnaireId);
            return questionnaire == null || Type(questionnaire) != (uint)KIND.KIND_QUESTIONNAIRE ? null : new VxQuestionnaire(_questionnaireId, Name(questionnaire));
        }

        public IVxWorkStation GetWorkStation(uint _workStationId)
        {
            XElement workStation = Find(_workStationId);
            return workStation == null ? null : new VxWorkStation(workStation);
        }

        public object GetServerById(uint _serverId)
        {
            XElement server = Find(_serverId);
            return server == null ? null : new VxServer(this, server);
        }

        public bool IsProntoExist()
        {
            return All.Any(e => Page(e, ProntoPage) != null);
        }

        /// <summary>
        /// The id of the telephony server named ProntoServer{number}, or 0.
        /// </summary>
        public uint GetProntoIdFromNo(int _number)
        {
            return Id(All.FirstOrDefault(e => Page(e, ProntoPage) != null && Name(e) == "ProntoServer" + _number));
        }

        public IVxProntoServer GetProntoServer(uint _prontoId)
        {
            return (VxServer)GetServerById(_prontoId);
        }

        public ProntoSystemInfo GetProntoSystemInfo(int _prontoId)
        {
            XElement pronto = Find((uint)_prontoId);
            return new ProntoSystemInfo(pronto == null ? null : Field(pronto, ProntoPage, "ProviderType"));
        }

        public VxDbClient CreateSystemDbClient()
        {
            return new VxDbClient(VxDbType.MsSql, SqlConnectionString);
        }
    }
}
