/*
 * Byte-valued origins of points, numbered 0 to 4; SurveyCompletion is the default.
 */
namespace Torrira.Business.Acuity
{
    public enum PointsSource : byte
    {
        SurveyCompletion = 0,
        RewardAction = 1,
        CommandCenterProject = 2,
        UserEdit = 3,
        API = 4,
    }
}
