/*
 * UserGroup carries a group's id and name; UserGroupResult adds its users and exposes them through
 * IUserGroup, with Id returning GroupId and the User array serving as the IUser sequence.
 */
using System.Collections.Generic;

namespace Torrira.Service.IntegrationService.Proxies.Acuity4DTO
{
    public class UserGroup
    {
        #region Properties

        public int Id { get; set; }

        public string Name { get; set; }

        #endregion
    }

    public class UserGroupResult : IUserGroup
    {
        public int GroupId { get; set; }

        public string Name { get; set; }

        public User[] Users { get; set; }
        public int Id => GroupId;

        IEnumerable<IUser> IUserGroup.Users => Users;
    }
}
