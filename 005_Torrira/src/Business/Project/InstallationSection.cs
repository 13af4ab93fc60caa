/*
 * Nine installation section names, with implicit values from CALENDAR at 0 to SHIFTS at 8.
 */
namespace Torrira.Business.Project
{
    public enum InstallationSection
    {
        CALENDAR,
        FILES,
        MESSAGES,
        OPTIONS,
        PROJECT,
        QUOTAS,
        RULES,
        VOICE,
        SHIFTS
    }
}
