/*
 * A quota change carries its project, user, date and key, and is applied by Execute, which returns
 * a bool.
 */
using System;

namespace Torrira.Business.Quota
{
    public interface IChange
    {
        Int32      ProjectId    { get; }
        Int32      UserID          { get; }
        DateTime   ChangeDate      { get; }
        String     Key             { get; }
        bool        Execute();
    }
}
