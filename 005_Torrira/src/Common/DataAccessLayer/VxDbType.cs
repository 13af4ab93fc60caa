using System;

namespace Torrira.Common.DataAccessLayer
{
    /// <summary>
    /// Tags a client with its provider and a parameter with its kind. Every provider name but
    /// OleDb means SQL Server; a parameter's tag does not convert its value.
    /// </summary>
    public enum VxDbType
    {
        SqlServer,
        SqlClient,
        MsSql,
        MSSQL,
        MSSqlServer,
        SQL,
        Sql,
        MsdeSql,
        Live,
        OleDb,
        Int,
        Int32,
        Integer,
        Number,
        String,
        Text,
        Char,
        Parameterized,
        DateTime,
        NVarChar,
        VarChar
    }
}
