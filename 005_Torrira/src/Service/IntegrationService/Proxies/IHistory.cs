/*
 * Describes one call in a respondent's history; only the two call numbers are settable, and
 * PreviousCallDate may be null.
 */
using System;

namespace Torrira.Service.IntegrationService.Proxies
{
    public interface IHistory
    {
        int ExternalCallNumber { get; set; }
        int CallNumber { get; set; }
        DateTime CallDate { get; }
        DateTime? PreviousCallDate { get; }
        string Result { get; }
        int Duration { get; }
        string StartQuestion { get; }
        string EndQuestion { get; }
    }
}
