/*
 * COM-exposed entry point that applies the requested UI language, then opens the scheme management
 * dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;

namespace Torrira.WebService.DataManager.Client
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AppearanceSchemeServiceClient : IAppearanceSchemeServiceClient
    {
        public void ManageAppearanceSchemes(string _serverURL, string _username, string _password, string _context, string _workingDirectory, string _language, Int32 _ownerWndHandle)
        {
            // new CultureInfo throws for an unknown culture name before any dialog opens.
            ResourceProvider.CurrentCulture = new CultureInfo(_language);
            Thread.CurrentThread.CurrentUICulture = ResourceProvider.CurrentCulture;

            AppearanceSchemeManagementForm.Execute(_serverURL, _username, _password, _context, _workingDirectory, _ownerWndHandle);
        }
    }
}
