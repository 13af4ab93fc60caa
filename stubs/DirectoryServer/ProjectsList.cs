// Stand-in for the directory server's client library (the server can't be had here): the modules
// of the working company that have a page of one of the given kinds.
using System;
using System.Collections;
using System.Linq;

namespace DirectoryServer
{
    public class ProjectsList
    {
        [Serializable]
        public class ProjectInfos
        {
            public int ID;
            public bool IsCAPI;
            public uint Status;
        }

        public static ArrayList GetProjectsList(DirectoryServerClient _client, uint[] _kinds, bool _activeOnly)
        {
            ArrayList projects = new ArrayList();
            foreach (var module in DirectoryStore.Below(_client.WorkingCompanyId, true).Where(e => _kinds.Any(k => DirectoryStore.Page(e, k) != null)))
            {
                ProjectInfos infos = new ProjectInfos();
                infos.ID = (int)DirectoryStore.Id(module);
                infos.IsCAPI = DirectoryStore.Page(module, (uint)ModuleCreationKind.Capi) != null;
                infos.Status = DirectoryStore.State(module);
                if (!_activeOnly || infos.Status == (uint)DirSrvCDLL.ItemState.Active)
                {
                    projects.Add(infos);
                }
            }
            return projects;
        }
    }
}
