using System;
using DirectoryServer;
using Torrira.Common.Business;

namespace Torrira.Service
{
    /// <summary>
    /// Opens sessions on the directory server.
    /// </summary>
    public class DirectoryServerService
    {
        private static readonly DirectoryServerService m_instance = new DirectoryServerService();

        public static DirectoryServerService Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// A session of the system context under this machine's dynamic login, working in the
        /// company of _contextId (uint.MaxValue: none chosen).
        /// </summary>
        public DirectoryServerClient GetSystemDirectoryServer(uint _contextId)
        {
            string id = DirSrvLoginInfoGenerator.GetDynamicUserID("Torrira.Service.DirectoryServerService");
            DirectoryServerClient client = GetSystemDirectoryServer(id, DirSrvLoginInfoGenerator.SystemContext, DirSrvLoginInfoGenerator.GetDynamicPwdForUserID(id));
            if (_contextId != uint.MaxValue)
                client.SetWorkingCompanyForSelectedItem(_contextId);
            return client;
        }

        /// <summary>
        /// A session of that user; throws when the directory server refuses the login.
        /// </summary>
        public DirectoryServerClient GetSystemDirectoryServer(string _userName, string _context, string _password)
        {
            DirectoryServerClient client = new DirectoryServerClient();
            if (!client.Login(_userName, _context, _password))
                throw new UnauthorizedAccessException("The directory server refused the login of " + _userName + " in " + _context);
            return client;
        }
    }
}
