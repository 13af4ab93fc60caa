using System.Collections.Generic;

namespace Torrira.Common.DateAndTime
{
    /// <summary>
    /// The time zones of the command center: its ids and their Windows time-zone names (the table
    /// that CommandCenterData also holds as A4STimeZonesMapping).
    /// </summary>
    public static class TimeZones
    {
        private static readonly Dictionary<int, string> m_ccTimeZonesMapping = new Dictionary<int, string> {
            { 1,  "Dateline Standard Time" },
            { 2,  "UTC-11" },
            { 3,  "Hawaiian Standard Time" },
            { 4,  "Alaskan Standard Time" },
            { 5,  "Pacific Standard Time" },
            { 6,  "Mountain Standard Time (Mexico)" },
            { 7,  "Mountain Standard Time" },
            { 8,  "US Mountain Standard Time" },
            { 9,  "Central Standard Time (Mexico)" },
            { 10,  "Canada Central Standard Time" },
            { 11,  "Central America Standard Time" },
            { 12,  "Central Standard Time" },
            { 13,  "Eastern Standard Time" },
            { 14,  "SA Pacific Standard Time" },
            { 15,  "US Eastern Standard Time" },
            { 16,  "Venezuela Standard Time" },
            { 17,  "Newfoundland Standard Time" },
            { 18,  "Pacific SA Standard Time" },
            { 19,  "Atlantic Standard Time" },
            { 20,  "E. South America Standard Time" },
            { 21,  "Greenland Standard Time" },
            { 22,  "Argentina Standard Time" },
            { 23,  "Mid-Atlantic Standard Time" },
            { 24,  "Azores Standard Times" },
            { 25,  "Cape Verde Standard Time" },
            { 26,  "Morocco Standard Time" },
            { 27,  "GMT Standard Time" },
            { 28,  "Central Europe Standard Time" },
            { 29,  "Central European Standard Time" },
            { 30,  "Romance Standard Time" },
            { 31,  "W. Central Africa Standard Time" },
            { 32,  "W. Europe Standard Time" },
            { 33,  "South Africa Standard Time" },
            { 34,  "Israel Standard Time" },
            { 35,  "GTB Standard Time" },
            { 36,  "FLE Standard Time" },
            { 37,  "Bucharest" },
            { 38,  "Egypt Standard Time" },
            { 39,  "E. Africa Standard Time" },
            { 40,  "Arab Standard Time" },
            { 41,  "Arabic Standard Time" },
            { 42,  "Russian Standard Time" },
            { 43,  "Afghanistan Standard Time" },
            { 44,  "Arabian Standard Time" },
            { 45,  "Azerbaijan Standard Time" },
            { 46,  "Iran Standard Time" },
            { 47,  "Ekaterinburg Standard Time" },
            { 48,  "Pakistan Standard Time" },
            { 49,  "Sri Lanka Standard Time" },
            { 50,  "Myanmar Standard Time" },
            { 51,  "N. Central Asia Standard Time" },
            { 52,  "Nepal Standard Time" },
            { 53,  "India Standard Time" },
            { 54,  "Central Asia Standard Time" },
            { 55,  "North Asia Standard Time" },
            { 56,  "SE Asia Standard Time" },
            { 57,  "Singapore Standard Time" },
            { 58,  "Taipei Standard Time" },
            { 59,  "North Asia East Standard Time" },
            { 60,  "China Standard Time" },
            { 61,  "W. Australia Standard Time" },
            { 62,  "Yakutsk Standard Time" },
            { 63,  "Korea Standard Time" },
            { 64,  "Tokyo Standard Time" },
            { 65,  "Vladivostok Standard Time" },
            { 66,  "West Pacific Standard Time" },
            { 67,  "Tasmania Standard Time" },
            { 68,  "AUS Central Standard Time" },
            { 69,  "AUS Eastern Standard Time" },
            { 70,  "Cen. Australia Standard Time" },
            { 71,  "E. Australia Standard Time" },
            { 72,  "Central Pacific Standard Time" },
            { 73,  "Fiji Standard Time" },
            { 74,  "New Zealand Standard Time" },
            { 75,  "Tonga Standard Time" },
            { 76,  "UTC" },
        };

        public static IDictionary<int, string> CCTimeZonesMapping
        {
            get { return m_ccTimeZonesMapping; }
        }
    }
}
