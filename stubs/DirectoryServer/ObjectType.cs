// Stand-in for the directory server's client library (the server can't be had here): item types,
// the same numbers as KIND.
namespace DirectoryServer
{
    public enum ObjectType : uint
    {
        TOP_GROUP = 3,
        MODULE = 6
    }
}
