// Stand-in for the directory server's client library (the server can't be had here): where a
// project's database lies.
namespace DirectoryServer
{
    public interface IVxInterviewerField
    {
        uint ID { get; }
        IVxSQLServer SQLServer { get; }
    }
}
