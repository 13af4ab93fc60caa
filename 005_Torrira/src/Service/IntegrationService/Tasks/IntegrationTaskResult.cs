namespace Torrira.Service.IntegrationService.Tasks
{
    /// <summary>
    /// The outcome of a task run, stored as JSON in the task's Result.
    /// </summary>
    public class IntegrationTaskResult
    {
        public IntegrationTaskResult(TaskStatus status)
        {
            Status = status;
        }

        public TaskStatus Status { get; set; }

        public string Message { get; set; }
    }
}
