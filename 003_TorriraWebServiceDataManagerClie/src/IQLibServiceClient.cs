/*
 * COM interface, identified by its Guid, for the questionnaire library. Each method that talks to
 * the server takes the same connection arguments and an owner window handle, and items travel as
 * IVoxDataSet.
 */
using System.Runtime.InteropServices;
using Vx_Common;

namespace Torrira.WebService.DataManager.Client
{
    [Guid("6FFA3958-CB88-4A99-9EEA-B317A289D68F")]
    public interface IQLibServiceClient
    {
        void ManageQuestionnaireLibrairy(string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, int _ownerWndHandle);
        IVoxDataSet SelectItemFromLibrary(int _itemType, string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, int _ownerWndHandle);
        void AddItem(IVoxDataSet _itemDef, string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, int _ownerWndHandle);
        /// <summary>
        /// The only member that takes no connection arguments.
        /// </summary>
        IVoxDataSet CreateItemDataSet(int _itemType);
    }
}
