/*
 * Plain data holder for a survey; it refers to its folder through the integer FolderId rather than
 * holding a Folder object.
 */
using DirectoryServer;
using DirectoryServer.ProjectManagement;

namespace Torrira.Business
{
    public class Survey
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int FolderId { get; set; }
        public string Description { get; set; }
        public SurveyStatus Status { get; set; }
        public string Token { get; set; }
        public string Link { get; set; }
    }
}
