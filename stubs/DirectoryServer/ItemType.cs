// Stand-in for the directory server's client library (the server can't be had here): item types,
// the same numbers as KIND.
namespace DirectoryServer
{
    public enum ItemType : uint
    {
        Company = 1,
        User = 4,
        UserGroup = 5
    }
}
