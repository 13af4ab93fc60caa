/*
 * Describes a user account for IProxy to create, update and look up. LinkedId is its only settable
 * member, letting a caller record a linked id on an otherwise read-only view.
 */
using System;

namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IUser
    {
        uint Id { get; }
        string Context { get; }
        uint UserDescriptionId { get; }
        int LinkedId { get; set; }
        string Username { get; }
        string Password { get; }
        string Email { get; }
        string FirstName { get; }
        string LastName { get; }
        string Title { get; }
        string Description { get; }
        string Language { get; }
        int TimeZone { get; }
        bool Active { get; }
        bool? ADAuthentication { get; }
        DateTime? LastModification { get; }
    }
}
