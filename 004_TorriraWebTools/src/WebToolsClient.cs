/*
 * COM-facing client exposed only through IWebToolsClient: it creates a WebToolManager from the
 * given paths and runs the selection dialog against it.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Torrira.WebTools
{
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
    public class WebToolsClient : IWebToolsClient
    {

        public WebToolManager CreateToolManagerInstance(string _toolsFileName, string _imageFolder, string _scriptFolder)
        {
            return new WebToolManager(_toolsFileName, _imageFolder, _scriptFolder);
        }
        public bool SelectTool(WebToolManager _manager, ref int _selectedToolId, string _language, int _ownerWndHandle)
        {
            // The result is whatever the dialog returns, and the chosen id is written back through
            // the ref parameter.
            return SelectToolDialog.Execute(_manager, ref _selectedToolId);
        }
    }
}
