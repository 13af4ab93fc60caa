/*
 * Carries the AD authentication flag and domain for IProxy.UpdateAuthenticationSettings.
 */
namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IAuthenticationSettings
    {
        bool UseADAuthentication { get; set; }
        string ADDomain { get; set; }
    }
}
