// Stand-in for the directory server's client library (the server can't be had here): a CAMI
// module and the project that holds it (the nearest item above with a project page).
using System;
using System.Xml.Linq;

namespace DirectoryServer.ProjectManagement
{
    [Serializable]
    public class ProjectDeploymentCAMI
    {
        private uint m_id;
        private string m_name;
        private IVxProject m_projectContainer;

        public ProjectDeploymentCAMI(DirectoryServerClient _client, uint _moduleId)
        {
            XElement module = DirectoryStore.Find(_moduleId);
            m_id = _moduleId;
            m_name = DirectoryStore.Name(module);
            m_projectContainer = _client.GetProject(DirectoryStore.Id(DirectoryStore.Up(module, e => DirectoryStore.Page(e, PageType.Project) != null)));
        }

        public uint ID
        {
            get { return m_id; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public IVxProject ProjectContainer
        {
            get { return m_projectContainer; }
        }
    }
}
