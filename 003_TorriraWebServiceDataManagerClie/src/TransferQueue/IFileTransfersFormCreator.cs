/*
 * COM interface, identified by its Guid, through which a host asks whether a design may close
 * during transfers and opens the transfer queue form.
 */
using System.Runtime.InteropServices;

namespace Torrira.WebService.DataManager.Client.TransferQueue
{
    [Guid("3C6E6284-BF49-49D0-925C-68489C0ECF6D")]
    public interface IFileTransfersFormCreator
    {
        bool CanCloseDesignEvenIfTransferring();
        void ShowTransferQueueForm(string _serverURL, string _username, string _password, string _context,
                                   string _workingDirectory, string _language, int _ownerWndHandle);
    }
}
