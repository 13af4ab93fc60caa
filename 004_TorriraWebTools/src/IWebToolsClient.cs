/*
 * Declares a GUID-tagged interface for building a WebToolManager from three paths, then passing it
 * to SelectTool.
 */
using System;
using System.Runtime.InteropServices;

namespace Torrira.WebTools
{
	[Guid("218484B4-A839-42c1-89FD-08C3BD28991A")]
    public interface IWebToolsClient
    {
        WebToolManager CreateToolManagerInstance(String _toolsFileName, string _imageFolder, string _scriptFolder);
        /// <summary>
        /// The tool id is passed by ref, so the implementation can both read it and update it.
        /// </summary>
        bool SelectTool(WebToolManager _manager, ref int _selectedToolId, string _language, int _ownerWndHandle);
    }
}
