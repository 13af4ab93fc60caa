/*
 * Two property keys for exiting a survey: Status 0, ExitUrl 1.
 */
namespace Torrira.Business.Acuity
{
    public enum ExitSurveyProperties
    {
        Status,
        ExitUrl,
    }
}
