/*
 * Dashboard kinds; Unknown is -1, so zero is the first real kind, ByProject.
 */
namespace Torrira.Business.Dashboard
{
    public enum DashboardType
    {
        Unknown = -1,
        ByProject = 0,
        ByAgent = 1,
        ByQuotas = 2,
        ByCapiProject = 3,
        ByCapiInterviewer = 4,
    }
}
