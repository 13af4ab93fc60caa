/*
 * Action kinds numbered 0 to 10. BranchTo is 0, so an unset field of this type reads as BranchTo.
 */
namespace Torrira.Business.Acuity
{
    public enum QuestionActionType
    {
        BranchTo = 0,
        ComputeVariable = 1,
        ExitSurvey = 2,
        SendEmail = 3,
        SetLoopRow = 4,
        SetVariableValue = 5,
        Selection = 6,
        SetPanelistData = 7,
        ExecuteSQL = 8,
        PanelistReward = 9,
        ResumeLastSession = 10
    }
}
