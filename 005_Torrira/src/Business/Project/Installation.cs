/*
 * Stores and reads per-project settings as text values in an Installation table, keyed by a
 * section name and an identifier string. Each query is built by formatting values into a SQL
 * template, with single quotes in the key and value doubled first. Save updates the matching row
 * and inserts one when nothing matched; Load returns a fallback for a missing or empty value. The
 * PII helpers read one comma-separated option and return it either as a list or as a string of
 * quoted SQL literals.
 */
using System;
using Torrira.Data;
using Torrira.Service;
using System.Linq;
using System.Collections.Generic;

namespace Torrira.Business.Project {
    [Serializable]
    public class Installation : BaseBusinessClass {

        public static void Save(InstallationSection _section, string _key, string _value, int _userId, int _projectId) {
            string _getQuery = @" UPDATE Installation SET INSVALUE = '{2}' ,projectId = {3} ,modifiedBy = {4} ,modified = GETUTCDATE()  WHERE INSSECTION = '{0}' AND INSIDENT = '{1}'  IF @@ROWCOUNT = 0  BEGIN  INSERT INTO Installation            (INSSECTION, INSIDENT ,INSVALUE ,projectId ,modifiedBy, modified)      VALUES            ('{0}' ,'{1}' , '{2}' , {3} , {4} , GETUTCDATE() )  END ";
            // Placeholders are {0} section enum name, {1} key, {2} value, {3} project id and {4}
            // user id. Only the key and value are escaped, so a value such as it's is written as
            // 'it''s'.
            _getQuery = String.Format(_getQuery, _section.ToString(), EscapeSqlLiteral(_key), EscapeSqlLiteral(_value), _projectId, _userId);
            CreateProjectDbClient(_projectId).ExecuteNonQuery(_getQuery);
        }

        public static string Load(InstallationSection _section, string _key, int _projectId) {
            // The empty-string default means a missing row and an empty stored value both come
            // back as "".
            return Load(_section, _key, "", _projectId);
        }

        public static string Load(InstallationSection _section, string _key, string _defaultValue, int _projectId) {
            string _getQuery = @" SELECT INSVALUE  FROM Installation  WHERE INSSECTION = '{0}' AND INSIDENT = '{1}'  ";
            _getQuery = String.Format(_getQuery, _section.ToString(), EscapeSqlLiteral(_key));
            object _scalar = CreateProjectDbClient(_projectId).RetrieveScalar(_getQuery);
            // A null scalar (no matching row) and an empty string both fall back to the default;
            // any other value is returned as stored.
            if (_scalar == null || (string)_scalar == "") {
                return _defaultValue;
            } else {
                return (string)_scalar;
            }
        }

        public static IEnumerable<string> GetPiiVariables(int projectId)
        {
            // The list is split on commas with no trimming, so "a,b" gives ["a","b"] but "a, b"
            // gives ["a"," b"]. A missing or empty option gives an empty list.
            var piiVariablesString = Load(InstallationSection.OPTIONS, "PIIVariables", projectId);
            if (string.IsNullOrEmpty(piiVariablesString))
            {
                return new List<string>();
            }
            return piiVariablesString.Split(',');
        }

        public static string GetPiiVariablesSqlFormated(int projectId)
        {
            // With variables a and b the result is 'a','b', each name escaped first. With no
            // variables it returns an empty string, which callers have to handle before putting it
            // in a query.
            var piiVariables = GetPiiVariables(projectId);
            if (piiVariables.Count() < 1)
            {
                return string.Empty;
            }

            return string.Join(",", piiVariables.Select(x => string.Format("'{0}'", EscapeSqlLiteral(x))).ToList());
        }

        private static string EscapeSqlLiteral(string _text)
        {
            // Doubles each single quote so the text fits inside a '...' literal, and passes null
            // through unchanged.
            return _text == null ? null : _text.Replace("'", "''");
        }
    }

    /// <summary>
    /// Identifier strings to pass as the key to Save and Load. The constant's value, not the field
    /// name, is what goes into INSIDENT, and many values contain spaces where the field names have
    /// underscores.
    /// </summary>
    public class InstallationIdentKey {
        //common identkeys
        public const string CALENDAR_FROM = "CALENDAR FROM",
            CALENDAR_TO = "CALENDAR TO",
            DAY1 = "DAY1",
            DAY2 = "DAY2",
            DAY3 = "DAY3",
            DAY4 = "DAY4",
            DAY5 = "DAY5",
            DAY6 = "DAY6",
            DAY7 = "DAY7",
            QUESTIONNAIRE_PATH = "QUESTIONNAIRE PATH",
            TPL_FILE = "TPL FILE",
            PERMANENT_MESSAGE = "PERMANENT MESSAGE",
            ACTIVE_VOICE_CAPTURE = "ACTIVE VOICE CAPTURE",
            ADD_INTERVIWER = "ADD INTERVIWER",  // DO NOT USE THIS ANY MORE. THIS IS OBSOLETE
        ALLOW_FORWARD_JUMPS = "ALLOW FORWARD JUMPS",
            DisableNextNavigationOnBrowse = "DisableNextNavigationOnBrowse",
            ALLOW_LOWER_CASE_IN_OPENEND = "ALLOW LOWER CASE IN OPENEND",
            ALLOW_NO_ANSWER = "ALLOW NO ANSWER",
            ALLOW_REVIEW = "ALLOW REVIEW",
            ALLOWED_BACKWARDS_JUMPS = "ALLOWED BACKWARDS JUMPS",
            AUTO_CLEANING = "AUTO CLEANING",
            AUTO_DIALING = "AUTO DIALING",
            AutoCheckOpenEnd = "AutoCheckOpenEnd",
            AutoSubmit = "AutoSubmit",
            CIRCULAR_TEL_CYCLE = "CIRCULAR TEL CYCLE",
            COMPATIBLE_DOS = "COMPATIBLE DOS",
            CONFIRM_ENTRY = "CONFIRM ENTRY",
            CYCLE_TEL_NUMBER = "CYCLE TEL NUMBER",
            DISPLAY_ALIAS = "DISPLAY ALIAS",
            FIELD_STARTED = "FIELD STARTED",
            FLAT_RESPONSES = "FLAT RESPONSES",
            FORMAT_TIME_HHMM = "FORMAT TIME HHMM",
            FORMAT_TIME_HHMMSS = "FORMAT TIME HHMMSS",
            MESSAGE_TO_THE_INTERVIEWER = "MESSAGE TO THE INTERVIEWER",
            NETWORK_ENVIR = "NETWORK ENVIR",
            PROJECT_NAME = "PROJECT NAME",
            REVIEW_OPEN_ENDS = "REVIEW OPEN ENDS",
            UNILINGUAL_QUESTIONNAIRE = "UNILINGUAL QUESTIONNAIRE",
            USE_TXT_ADM = "USE TXT ADM",
            FLAT_TABLE_NAME_FLATRESPONSE = "FLAT TABLE NAME FLATRESPONSE",

            //cati specific identkeys
            INITIAL_SUP = "INITIAL SUP", //FSOURCIS
            LAST_UPDATE = "LAST UPDATE", //LAST_UPDATE
            QUOTASACTIFS = "QUOTASACTIFS",//NUOTASACTIFS
            QUOTASINPURCENT = "QUOTASINPURCENT",//QUOTASINPURCENT
            QUOTASMODEREPLICATE = "QUOTASMODEREPLICATE",//NUOTASMODEREPLKCATE
            QUOTASSMOOTH = "QUOTASSMOOTH",//NUOTASSMOOTH
            MAX_WAVES = "MAX WAVES",//MAXWAVES
            PRIORITY_OF_FRESH = "PRIORITY OF FRESH",//PRIORITY OF FRESH
            RECORD_EXT = "RECORD EXT",//RECORD EXT
            RECORD_PATH = "RECORD PATH",//RECORD PATH
            QUOTAS_ENFORCEMENT_RULE = "QUOTAS ENFORCEMENT RULE",// QUOTAS ENFORCEMENT RULE
            DNC = "DNC",//DNCC_Flag
            DNCRegistrationExpiringPeriod = "DNCRegistrationExpiringPeriod",
            CallBackShiftTimeZone = "CALL BACK SHIFT TIME ZONE",
            TRACK_RESPONSE_MODIFICATIONS = "TRACK RESPONSE MODIFICATIONS";
    }
}
