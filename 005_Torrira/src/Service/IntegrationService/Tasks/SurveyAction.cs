/*
 * Names survey operations mirroring IProxy's CreateSurvey through StopSurvey calls.
 */
namespace Torrira.Service.IntegrationService.Tasks
{
    public enum SurveyAction
    {
        Create,
        Update,
        Delete,
        Deploy,
        Start,
        Stop
    }
}
