/*
 * Survey fields passed to IProxy.CreateSurvey and UpdateSurvey, all settable.
 */
namespace Torrira.Service.IntegrationService.Proxies
{
    public interface ISurvey
    {
        string Name { get; set; }
        string Description { get; set; }
        int FolderId { get; set; }
        bool PendingChanges { get; set; }
    }
}
