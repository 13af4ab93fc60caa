/*
 * Per-project cache of Command Center lookup data: the project's questionnaire, its languages and
 * a two-way time zone table. Questionnaire, Languages and CCTimeZonesMapping each load lazily on
 * first read, using double-checked locking on one shared lock object so that concurrent callers
 * build each value once. Languages depends on Questionnaire. CCTimeZonesMapping is the inverse of
 * the fixed integer-to-name table, and GetTimeZoneIdFromName uses it to turn a time zone name into
 * its integer id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Torrira.Data;

namespace Torrira.Service.IntegrationService.Data
{
    public class CommandCenterData
    {
        #region Consts

        public const int CollectModeCAWI = 2;
        public const int CollectModeUntouched = -1;
        public const string EmailQuestion = "EMAIL";
        public const string SMSTelephoneQuestion = "PHONE_SMS";
        public const string TelephoneQuestion = "TEL";
        public const string CallBackQuestion = "CB";
        public const string FormatedCallBackQuestion = "RV";
        public const string InterruptionQuestion = "INT";
        public const string DialingModeQuestion = "DIALMODE";
        public const string TimeZoneQuestion = "TZONE";

        #endregion

        #region Fields

        /// <summary>
        /// Zero or negative means no project; Questionnaire then stays null.
        /// </summary>
        private int projectId;
        private DBQuestionnaire questionnaire;
        private LanguageDTO[] languages;
        private Dictionary<string, int> ccTimeZonesMapping;
        /// <summary>
        /// Single lock shared by all three lazy properties; Monitor locks are reentrant, so
        /// Languages can read Questionnaire while already holding it.
        /// </summary>
        private object sync = new object();

        #endregion

        #region Time Zone Fields

        /// <summary>
        /// Fixed table from integer time zone id to time zone name. Each name must stay unique,
        /// because CCTimeZonesMapping inverts it with ToDictionary, which throws on a duplicate
        /// key.
        /// </summary>
        private Dictionary<int, string> a4STimeZonesMapping = new Dictionary<int, string> {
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
            { 24,  "Azores Standard Time" },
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

        #endregion

        #region Ctors

        public CommandCenterData(int projectId)
        {
            this.projectId = projectId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the array built by LoadLanguages on first access; since that reads
        /// Questionnaire, reading this property requires a positive projectId.
        /// </summary>
        public IEnumerable<LanguageDTO> Languages
        {
            get
            {
                if (languages == null)
                {
                    lock (sync)
                    {
                        // Checked again inside the lock because another thread may have loaded the
                        // languages while this one waited.
                        if (languages == null)
                        {
                            LoadLanguages();
                        }
                    }
                }
                return languages;
            }
        }

        public DBQuestionnaire Questionnaire
        {
            get
            {
                // The project id check comes before the lock, so a non-positive id returns null at
                // once; a null result from the manager is not stored and is fetched again on the
                // next read.
                if (questionnaire == null && projectId > 0)
                {
                    lock (sync)
                    {
                        if (questionnaire == null)
                        {
                            questionnaire = QuestionnaireManager.GetQuestionnaireForProject(projectId);
                        }
                    }
                }
                return questionnaire;
            }
        }

        /// <summary>
        /// Exposes the live table instance, not a copy; the inverse map is a snapshot taken on its
        /// own first read, so later edits here would not reach it.
        /// </summary>
        public Dictionary<int, string> A4STimeZonesMapping => a4STimeZonesMapping;

        public Dictionary<string, int> CCTimeZonesMapping
        {
            get
            {
                if (ccTimeZonesMapping == null)
                {
                    lock (sync)
                    {
                        if (ccTimeZonesMapping == null)
                        {
                            // Swaps keys and values, e.g. 64 -> Tokyo Standard Time becomes Tokyo
                            // Standard Time -> 64; the default string comparer makes lookups
                            // case-sensitive.
                            ccTimeZonesMapping = a4STimeZonesMapping.ToDictionary(key => key.Value, val => val.Key);
                        }
                    }
                }
                return ccTimeZonesMapping;
            }
        }

        #endregion

        private void LoadLanguages()
        {
            // Turns each row of the questionnaire's language code table into a LanguageDTO, taking
            // LangId as the index and the lowercased LangCode, and stores them as an array so the
            // query runs only once.
            languages = Questionnaire.GetLanguageCodes().AsEnumerable().Select(row =>
            new LanguageDTO { Index = row.Field<int>("LangId"), Code = row.Field<string>("LangCode").ToLower() }).ToArray();
        }

        /// <summary>
        ///  获取时区在可视化指挥中心的ID
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetTimeZoneIdFromName(string name)
        {
            int timeZoneId = 0;
            // A null or empty name skips the lookup and returns 0; a known name returns its id,
            // e.g. Korea Standard Time gives 63; an unknown name, or one differing only in case,
            // falls back to 27.
            if (!string.IsNullOrEmpty(name) && !CCTimeZonesMapping.TryGetValue(name, out timeZoneId))
            {
                timeZoneId = 27; //default GMT Standard
            }
            return timeZoneId;
        }

    }
}
