/*
 * Lists respondent synchronization outcomes as byte values, with Synced at zero.
 */
namespace Torrira.Service.IntegrationService.Proxies.Acuity4DTO
{
    public enum RespondentSyncStatus : byte
    {
        Synced,
        NotFoundInA4S,
        NotFoundInCC,
        AutoDeleted,
        CompleteDeleted,
        SyncedTouched
    }
}
