using System.Collections.Generic;
using Torrira.Service.IntegrationService.Data;

namespace Torrira.Common.DateAndTime
{
    /// <summary>
    /// The time zones of the command center: its ids and their Windows time-zone names, the table
    /// that CommandCenterData holds as A4STimeZonesMapping.
    /// </summary>
    public static class TimeZones
    {
        public static IDictionary<int, string> CCTimeZonesMapping
        {
            get { return new CommandCenterData(0).A4STimeZonesMapping; }
        }
    }
}
