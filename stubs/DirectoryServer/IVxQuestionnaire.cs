// Stand-in for the directory server's client library (the server can't be had here).
namespace DirectoryServer
{
    public interface IVxQuestionnaire
    {
        uint ID { get; }
        string Name { get; }
    }
}
