/*
 * Command Center form of one call-history entry behind IHistory, carrying the same data as the
 * Acuity4 History plus a separate ExternalCallNumber beside CallNumber.
 */
using System;

namespace Torrira.Service.IntegrationService.Proxies.CommandCenterDTO
{
    public class CCHistory : IHistory
    {
        #region Properties
        public int ExternalCallNumber { get; set; }
        public int CallNumber { get; set; }
        public DateTime CallDate { get; set; }
        public DateTime? PreviousCallDate { get; set; }
        public string Result { get; set; }
        public int Duration { get; set; }
        public string StartQuestion { get; set; }
        public string EndQuestion { get; set; }
        #endregion
    }
}
