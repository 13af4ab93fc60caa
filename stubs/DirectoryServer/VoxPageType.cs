// Stand-in for the directory server's client library (the server can't be had here): page types
// (the Type of a page in the directory file).
namespace DirectoryServer
{
    public enum VoxPageType : uint
    {
        Custom = 1
    }
}
