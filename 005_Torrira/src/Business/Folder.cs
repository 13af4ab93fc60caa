using DirectoryServer;
using DirectoryServer.ProjectManagement;
using Torrira.Logging;

namespace Torrira.Business
{
    public class Folder
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

}
