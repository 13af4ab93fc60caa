using System;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Marks the parameter classes of the respondent tasks.
    /// </summary>
    public interface IParams
    {
    }
}
