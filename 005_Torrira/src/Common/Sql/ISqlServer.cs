using System;

namespace Torrira.Common.Sql
{
    /// <summary>
    /// A SQL Server instance that gives the connection string of one of its databases.
    /// </summary>
    public interface ISqlServer
    {
        string GetConnectionString(string _database, bool _integratedSecurity);
    }
}
