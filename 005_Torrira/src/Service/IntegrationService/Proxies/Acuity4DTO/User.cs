/*
 * Acuity4 user record that doubles as an IUser: its public properties hold the Acuity4 fields, and
 * the IUser members adapt them, some through explicit implementation.
 */
using System;


namespace Torrira.Service.IntegrationService.Proxies.Acuity4DTO
{
    public class User : IUser
    {
        #region properties
        public int Id { get; set; }

        public string Username { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string Title { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Description { get; set; }

        public string Language { get; set; }

        public string TimeZone { get; set; }

        public bool Active { get; set; }

        public bool? ADAuthentication { get; set; }

        public DateTime? LastModification { get; set; }
        #endregion

        #region IUser

        /// <summary>
        /// In the default unchecked context a negative Id wraps around, e.g. -1 becomes 4294967295.
        /// </summary>
        uint IUser.Id => (uint)Id;

        public string Context { get; set; }

        public uint UserDescriptionId => 0;

        public int LinkedId { get; set; }

        /// <summary>
        /// Always returns Context, so setting Context sets the client too.
        /// </summary>
        public string ExternalClient => Context;

        public int? ExternalUserId { get; set; }

        /// <summary>
        /// Always 0 through IUser; the string TimeZone above is separate and is not read by this
        /// member.
        /// </summary>
        int IUser.TimeZone => 0;

        #endregion
    }

    public class UserResult
    {
        public int UserId { get; set; }
    }

    public class SystemUserResult
    {
        public int ClientId { get; set; }

        public int UserId { get; set; }

        public string AccessKey { get; set; }
    }
}
