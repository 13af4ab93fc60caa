using System.Net;

namespace Torrira.Service.IntegrationService.Tasks
{
    /// <summary>
    /// The error of a task that failed on a web call, with the status and the body of the answer.
    /// </summary>
    public class IntegrationTaskResultWebException : IntegrationTaskResultException
    {
        public WebExceptionStatus WebExceptionStatus { get; set; }

        public string Response { get; set; }
    }
}
