using System;

namespace Torrira.Common.Sql
{
    /// <summary>
    /// A SQL Server instance: the connection string of one of its databases and the name of
    /// its system database.
    /// </summary>
    public interface ISqlServer
    {
        string GetConnectionString(string _database, bool _integratedSecurity);
        string SystemDatabase();
    }
}
