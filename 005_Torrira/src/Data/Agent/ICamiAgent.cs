using System;

namespace Torrira.Data.Agent
{
    /// <summary>
    /// A person synchronised with the CAMI mobile-survey platform (Prylos): an agent of the module
    /// or a respondent, with the account it gets there.
    /// </summary>
    public interface ICamiAgent
    {
        string Id { get; }
        string UserName { get; }
        string Password { get; }
        string Language { get; }
        string FirstName { get; }
        string LastName { get; }
        string CamiPhoneNumber { get; set; }
        string CamiCountryId { get; set; }
        /// <summary>The account id on the platform; -1 for none.</summary>
        int ProviderUserId { get; set; }
        bool IsAgentAtPrylos { get; }
        bool IsSelected { get; set; }
        bool IsAppInstalled { get; set; }
        bool IsAssignedToProject { get; set; }
        void Save();
    }
}
