namespace Torrira.Service.IntegrationService.Tasks
{
    /// <summary>
    /// The enum is stored in a byte, so at most 256 values fit. Members take implicit values from 0
    /// in the order listed, so inserting one shifts every later value.
    /// </summary>
    public enum TaskStatus : byte
    {
        /// <summary>
        /// The task is waiting for execution.
        /// </summary>
        Idle,
        /// <summary>
        /// The task is running it's execution.
        /// </summary>
        Running,
        /// <summary>
        /// The task is succesfully completed.
        /// </summary>
        Completed,
        /// <summary>
        /// The task has failed and has reach is error limit.
        /// </summary>
        Error,
        /// <summary>
        /// The task is suspended and will not run until the user manually restart it.
        /// </summary>
        Suspended
    }
}
