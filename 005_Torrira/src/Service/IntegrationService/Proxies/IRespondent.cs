/*
 * Describes one respondent exchanged with the external system: contact and dialing data,
 * completion state, call histories and answers. Only Id and Completed are settable, so
 * synchronization code can assign an id and mark completion while the rest stays read-only here.
 */
using System;
using System.Collections.Generic;

namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IRespondent
    {
        string Id { get; set; }
        string ExternalId { get; }
        int? PanelistId { get; }
        int Language { get; }
        int TimeZone { get; }
        int? DialingMode { get; }
        DateTime? CallBackDate { get; }
        int? ManualDialing { get; }
        string Phone { get; }
        bool Completed { get; set; }
        string ResultCode { get; }
        int? LastCompletedQuestion { get; }
        DateTime? LastCallDate { get; }
        string Pin { get; }
        bool Active { get; }
        IEnumerable<IHistory> Histories { get; }
        IEnumerable<IAnswer> Answers { get; }
    }
}
