/*
 * Picks out the scheduled system tasks, reusing TaskType's byte values so a value casts directly
 * between both enums.
 */
using System;

namespace Torrira.Service.IntegrationService.Tasks
{
    [Flags]
    public enum SystemTaskType : byte
    {
        UserSynchronization = (byte)TaskType.UserSynchronization,
        RespondentsSynchronization = (byte)TaskType.RespondentsSynchronization,
        RespondentsMaintenance = (byte)TaskType.RespondentsMaintenance
    }
}
