namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    /// <summary>
    /// Life cycle of a file transfer in the queue.
    /// </summary>
    public enum TransferState
    {
        Pending,
        Transferring,
        Publishing,
        Completed,
        Cancelled,
        Error
    }
}
