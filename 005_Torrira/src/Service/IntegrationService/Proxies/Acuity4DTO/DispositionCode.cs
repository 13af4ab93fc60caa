/*
 * Lists respondent disposition outcomes as byte values, with Empty at zero.
 */
namespace Torrira.Service.IntegrationService.Proxies.Acuity4DTO
{
    public enum DispositionCode : byte
    {
        Empty,
        Completed,
        Dropped,
        ScreenedOut,
        Interrupted,
        OutOfQuota,
        Reset
    }
}
