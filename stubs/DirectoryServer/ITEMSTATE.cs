// Stand-in for the directory server's client library (the server can't be had here): item states,
// the same numbers as DirSrvCDLL.ItemState.
namespace DirectoryServer
{
    public enum ITEMSTATE : uint
    {
        STOPPED = 1,
        DISABLED = 2
    }
}
