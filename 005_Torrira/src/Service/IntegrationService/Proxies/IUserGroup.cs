/*
 * A named user group with its users, returned by CreateGroup and GetGroup.
 */
using System.Collections.Generic;

namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IUserGroup
    {
        int Id { get; }
        string Name { get; }
        IEnumerable<IUser> Users { get; }
    }
}
