/*
 * Describes one quota sent with IQuotaSettings to IProxy.SynchronizeQuotas; Objective and
 * Frequency are nullable, so either may be unset.
 */
namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IQuota
    {
        int Id { get; set; }
        int StratumId { get; set; }
        string Criterion { get; set; }
        string Label { get; set; }
        int Status { get; set; }
        double? Objective { get; set; }
        double? Frequency { get; set; }
    }
}
