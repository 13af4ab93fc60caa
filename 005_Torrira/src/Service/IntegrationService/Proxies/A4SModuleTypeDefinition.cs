using DirectoryServer;

namespace Torrira.Service.IntegrationService.Proxies
{
    /// <summary>
    /// The survey-platform modules of the directory: module items with a survey-platform page,
    /// in any state, under BaseItemId (0: the user's context).
    /// </summary>
    public class A4SModuleTypeDefinition : IDirectoryServerTypeDefinition
    {
        public uint BaseItemId { get; set; }
        public uint ItemType => (uint)ObjectType.MODULE;
        public uint PageKind => DirectoryServer.PageType.A4Module;
        public uint PageType => 0;
        public string Name => null;
        public bool Active => false;
    }
}
