// Stand-in for the directory server's client library (the server can't be had here).
using Torrira.Common.Sql;

namespace DirectoryServer
{
    public interface IVxSQLServer
    {
        ISqlServer SqlServer { get; }
        string SystemDatabase { get; }
    }
}
