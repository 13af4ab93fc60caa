/*
 * Implements IQuotaSettings as a plain carrier of three nullable flags.
 */
namespace Torrira.Service.IntegrationService.Proxies
{
    public class QuotaSettingsDTO : IQuotaSettings
    {
        public bool? Active { get; set; }
        public bool? InPercent { get; set; }
        public bool? Synchronize { get; set; }
    }
}
