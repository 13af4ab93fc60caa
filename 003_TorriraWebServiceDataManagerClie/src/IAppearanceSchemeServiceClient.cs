/*
 * COM interface, identified by its Guid, taking server, credentials, context, working directory,
 * language and an owner window handle to manage appearance schemes.
 */
using System;
using System.Runtime.InteropServices;

namespace Torrira.WebService.DataManager.Client
{
    [Guid("F0C01354-5EB5-4718-85AA-E51EF78C68A9")]
    public interface IAppearanceSchemeServiceClient
    {
        void ManageAppearanceSchemes(string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, Int32 _ownerWndHandle);
    }
}
