/*
 * Plain data holder pairing a folder's integer Id with its Name.
 */
using DirectoryServer;
using DirectoryServer.ProjectManagement;

namespace Torrira.Business
{
    public class Folder
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

}
