/*
 * Exposes directory-server security operations to COM clients: company creation and deletion, an
 * object-type creation check, rights lookups and checks per object id, context listing, and a call
 * taking a page name, object id and web controls.
 */
using System;
using System.Runtime.InteropServices;
using System.Web.UI;
using Torrira.Common.Collections;

namespace Torrira.Common.DirSrvSecurity
{
    /// <summary>
    /// The fixed GUID identifies the interface to COM clients, so it must stay unchanged while they
    /// depend on it. Dual means callers can bind through the vtable or through IDispatch.
    /// </summary>
    [Guid("7925B9BD-F870-4d11-86EF-05750CCB99C4"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDirectoryServerSecurity
    {
        void CreateCompany(string sCompany);
        void DeleteCompany(uint id);
        bool CanCreateObjectType(uint objectType);

        IVoxDataList GetUserRightsForObject(uint ObjectId);

        bool UserHasRightForObject(uint ObjectId, string sPermission);
        bool[] UserHasRightsForObject(uint ObjectId, string[] sPermissions);

        IVoxDataList GetContexts();
        void SecureEnableControls(string _pageName, uint _objectID, Control[] _controls);
    }
}
