/*
 * Counters for assigning and syncing agents and respondents, a user kind, and a sync outcome where
 * -1 marks an error and 0 not yet synced.
 */
namespace Torrira.Data.Project.CamiProject
{
    public struct AssignationStats
    {
        public int TotalAgent;
        public int TotalRespondents;
        public int TotalSyncAgent;
        public int TotalSyncRespondent;
        public int TotalSyncErrorAgent;
        public int TotalSyncErrorRespondent;
    }

    public enum UserType
    {
        Agent,
        Respondent,
    }

    public enum SyncStatus
    {
        Error = -1,
        NotSync = 0,
        Success = 1,
    }
}
