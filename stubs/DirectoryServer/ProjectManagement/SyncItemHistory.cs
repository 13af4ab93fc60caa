// Stand-in for the directory server's client library (the server can't be had here): one
// synchronisation of a survey-platform module, kept as JSON in its page field SyncHistoryJSON.
namespace DirectoryServer.ProjectManagement
{
    public class SyncItemHistory
    {
        public string ExtractResult { get; set; }
        public string ImportResult { get; set; }
        public string Date { get; set; }
    }
}
