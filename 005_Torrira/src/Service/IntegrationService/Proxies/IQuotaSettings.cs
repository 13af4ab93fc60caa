/*
 * Quota-wide flags for SynchronizeQuotas; each is nullable, so may stay unset.
 */
namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IQuotaSettings
    {
        bool? Active { get; set; }
        bool? InPercent { get; set; }
        bool? Synchronize { get; set; }
    }
}
