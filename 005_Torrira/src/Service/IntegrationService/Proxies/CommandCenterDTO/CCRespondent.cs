/*
 * Command Center form of a respondent behind IRespondent. It holds language, time zone and dialing
 * mode as integer ids, a string Id, completion flag and result code, and the call histories and
 * answers through their interfaces.
 */
using System;
using System.Collections.Generic;

namespace Torrira.Service.IntegrationService.Proxies.CommandCenterDTO
{
    public class CCRespondent : IRespondent
    {
        #region Properties
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public int? PanelistId { get; set; }
        public int Language { get; set; }
        public int TimeZone { get; set; }
        public int? DialingMode { get; set; }
        public DateTime? CallBackDate { get; set; }
        /// <summary>
        /// Nullable int rather than the bool used by RespondentCati.ManualDialing.
        /// </summary>
        public int? ManualDialing { get; set; }
        public string Phone { get; set; }
        public bool Completed { get; set; }
        public string ResultCode { get; set; }
        public int? LastCompletedQuestion { get; set; }
        public DateTime? LastCallDate { get; set; }
        public string Pin { get; set; }
        public bool Active { get; set; }
        public IEnumerable<IHistory> Histories { get; set; }
        public IEnumerable<IAnswer> Answers { get; set; }
        #endregion
    }
}
