// Stand-in for the directory server's client library (the server can't be had here).
namespace DirectoryServer
{
    public delegate void DS_ItemMessageEventHandlerAdv(DirectoryServerClient _sender, Event _event);
}
