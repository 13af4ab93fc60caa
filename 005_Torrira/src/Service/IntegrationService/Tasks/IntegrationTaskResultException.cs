using System;

namespace Torrira.Service.IntegrationService.Tasks
{
    /// <summary>
    /// The error a failed task stores as its Result.
    /// </summary>
    public class IntegrationTaskResultException
    {
        public string Message { get; set; }

        public Exception Exception { get; set; }
    }
}
