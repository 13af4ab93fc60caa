// Stand-in for the directory server's client library (the server can't be had here): page kinds
// of the modules of a project, the same numbers as TYPE.
namespace DirectoryServer
{
    public enum ModuleCreationKind : uint
    {
        Survey = 10101,
        Capi = 10105
    }
}
