
/*
 * Describes a directory-server type definition, returned by IProxy.GetModuleDefinition; all
 * members read-only.
 */
namespace Torrira.Service.IntegrationService
{
    public interface IDirectoryServerTypeDefinition
    {
        uint BaseItemId { get; }
        uint ItemType { get; }
        uint PageKind { get; }
        uint PageType { get; }
        string Name { get; }
        bool Active { get; }
    }
}
