/*
 * Row change states plus a Save contract that runs inside a database transaction the caller
 * supplies and owns.
 */
using System.Data;

namespace Torrira.Common.DataLayer
{
    public enum DataState
    {
        Unchanged,
        Inserted,
        Modified,
        Deleted,
    }

    public interface IPersistable
    {
        void Save(IDbTransaction transaction);
    }
}
