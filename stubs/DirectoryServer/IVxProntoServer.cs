// Stand-in for the directory server's client library (the server can't be had here): a telephony
// server.
namespace DirectoryServer
{
    public interface IVxProntoServer
    {
        string Name { get; }
        string GetPagePropertyValue(uint _kind, string _property, string _default);
    }
}
