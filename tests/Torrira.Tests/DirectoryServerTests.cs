/*
 * Signs in to the directory and checks passwords, rights on an item, the project database
 * connection and a licence flag against the fixed example directory described below.
 */
using System;
using System.Collections;
using DirectoryServer;
using Torrira.Common.Business;
using Torrira.Common.DirSrvSecurity;
using Torrira.Data;
using Torrira.Data.Security;
using Torrira.Service;
using Xunit;

namespace Torrira.Tests
{
    // On the example directory of stubs/DirectoryServer: context Demo (10), user jdoe of the group
    // Interviewers (14) with READ and MONITOR on project 21, its module 22 on the SQL server at 127.0.0.1.
    public class DirectoryServerTests
    {
        /// <summary>
        /// Context Demo is fixed; a wrong password makes GetSystemDirectoryServer throw
        /// UnauthorizedAccessException.
        /// </summary>
        private static DirectoryServerClient Login(string _user, string _password)
        {
            return DirectoryServerService.Instance.GetSystemDirectoryServer(_user, "Demo", _password);
        }

        [Fact]
        public void LoginTakesTheRightPasswordAndRefusesAWrongOne()
        {
            DirectoryServerClient client = Login("jdoe", "secret");
            Assert.Equal("Demo", client.Context);
            Assert.False(new DirSrvSecurity(client).IsUserAdministrator());
            // "Secret" differs from "secret" only in case, so passwords are compared
            // case-sensitively.
            Assert.Throws<UnauthorizedAccessException>(() => Login("jdoe", "Secret"));

            // the system login of the data layer lists the contexts
            ArrayList contexts = Contexts.GetContexts();
            // The data layer's own system login lists exactly one context.
            Assert.Equal("Demo", ((Contexts.ContextInfos)Assert.Single(contexts)).Name);
        }

        [Fact]
        public void RightsOnAnItemComeFromTheGroupsAboveAndAdministratorsHaveAll()
        {
            DirSrvSecurity user = new DirSrvSecurity(Login("jdoe", "secret"));
            // jdoe gets READ and MONITOR through his group and not DELETE; the array form answers
            // each right in the order given.
            Assert.True(user.UserHasRightForObject(22, "READ"));
            Assert.False(user.UserHasRightForObject(22, "DELETE"));
            Assert.Equal(new bool[] { true, false, true }, user.UserHasRightsForObject(22, new string[] { "READ", "DELETE", "MONITOR" }));

            // The administrator holds DELETE on the item though no group grants it.
            Assert.True(new DirSrvSecurity(Login("Administrator", "admin")).UserHasRightForObject(22, "DELETE"));
        }

        [Fact]
        public void ProjectConnectionGoesToTheProjectDatabaseOnItsSqlServer()
        {
            // The connection string combines the module's SQL server with a catalog named after
            // the module id 22.
            string connection = BaseBusinessClass.GetProjectDBConnection(22).ConnectionString;
            Assert.Contains("Data Source=127.0.0.1", connection);
            Assert.Contains("Initial Catalog=Torrira_Project_22", connection);
        }

        [Fact]
        public void LicenceFlagIsRefused()
        {
            // The flag comes back false even for the administrator in context 10.
            Assert.False(IntellectualProperty.IsIp48Enable(Login("Administrator", "admin"), 10, "Demo"));
        }
    }
}
