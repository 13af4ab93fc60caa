namespace Torrira.WebService.DataManager.Client.TransferQueue.Model.Exceptions
{
    /// <summary>
    /// Side on which a transfer failure was found.
    /// </summary>
    public enum ExceptionLocation
    {
        Client,
        Server
    }
}
