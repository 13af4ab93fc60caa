/*
 * Numbers each task kind with an explicit byte from 0 to 8; SystemTaskType copies three of them,
 * so renumbering here changes it too.
 */
using System;

namespace Torrira.Service.IntegrationService.Tasks
{
    [Flags]
    public enum TaskType : byte
    {
        UserSynchronization = 0,
        SurveyAction = 1,
        UpdateSurveyQuestionnaire = 2,
        SurveySynchronization = 3,
        UploadRespondents = 4,
        QuotasSynchronization = 5,
        RespondentsSynchronization = 6,
        PanelistReward = 7,
        RespondentsMaintenance = 8
    }
}
