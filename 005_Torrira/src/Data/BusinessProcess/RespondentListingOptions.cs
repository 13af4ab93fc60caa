/*
 * Holds the options of a listing in a serializable set of fields with defaults: every include flag
 * starts true, export is off, the listing language is "en" and the user language is "EN00".
 */
using System;
using System.Collections;

using CrystalDecisions.Shared;
using Torrira.Common.FilterLib;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Options of a respondent listing report
    /// </summary>
    [Serializable]
    public class RespondentListingOptions
    {
        public bool exportToFile;
        public bool advancedReport;
        public ExportFormatType exportFormat;
        /// <summary>
        /// Holds the question aliases as strings; null or empty means no responses query and a
        /// suppressed response section.
        /// </summary>
        public ArrayList questionsToInclude;
        public FilterDefinition filterDefinition;
        public bool includeRespondentId = true;
        public bool includePhone = true;
        public bool includeLastCallDate = true;
        public bool includeInterviewer = true;
        public bool includeCallHistory = true;
        public bool includeCallResult = true;
        public bool includeNotes = true;
        public bool includeOpenEnds = true;
        public bool includeCallBackDate = true;
        public string exportFileName = "";
        /// <summary>
        /// Empty means code labels in every language are kept.
        /// </summary>
        public string questionnaireLanguage = "";
        public string listingLanguage = "en";
        public string userLanguage = "EN00";
    }
}
