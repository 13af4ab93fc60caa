// Stand-in for the directory server's client library (the server can't be had here): page kinds
// of the top groups that hold users.
namespace DirectoryServer
{
    public enum UserGroupKind : uint
    {
        Material = 11002,
        Security = 11003
    }
}
