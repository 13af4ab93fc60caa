/*
 * One indexed mention with value and open-end text; only Value is settable.
 */
namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IMention
    {
        int Index { get; }
        string Value { get; set; }
        string OpenEnd { get; }
    }
}
