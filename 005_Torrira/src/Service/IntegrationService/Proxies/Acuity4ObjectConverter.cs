/*
 * Converts respondent and user records in two directions: task-side IRespondent and IUser objects
 * become Respondent and User objects, and Respondent objects become CCRespondent records. Each
 * instance builds one CommandCenterData for a project id, and every lookup of time zones,
 * languages and questionnaire questions goes through it. Result codes and disposition codes map
 * through two switches that mirror each other. Values such as email, phone, result code, dialing
 * mode and callback time are read from answers with fixed variable names, always from the first
 * mention of the first matrix. The CC conversion also rewrites or appends EMAIL and TZONE answers
 * as its answer sequence is enumerated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torrira.Data;
using Torrira.Service.IntegrationService.Data;
using Torrira.Service.IntegrationService.Proxies.Acuity4DTO;
using Torrira.Service.IntegrationService.Proxies.CommandCenterDTO;

namespace Torrira.Service.IntegrationService.Proxies
{
    public class Acuity4ObjectConverter
    {
        /// <summary>
        /// Project-specific reference data that backs every lookup in this class: time zone
        /// mappings, the language list and the questionnaire.
        /// </summary>
        private CommandCenterData ccdata;
        private ConcurrentDictionary<int, TimeZoneInfo> matchedTimeZones;

        public Acuity4ObjectConverter( int projectId )
        {
            ccdata = new CommandCenterData( projectId );
            matchedTimeZones = new ConcurrentDictionary<int, TimeZoneInfo>();
        }

        public IEnumerable<Respondent> ConvertRespondents( IEnumerable<IRespondent> taskRespondents )
        {
            // Lazy: nothing is converted until the result is enumerated, and each new enumeration
            // converts every respondent again.
            return taskRespondents.Select( respondent => ConvertRespondent( respondent ) );
        }

        public Respondent ConvertRespondent( IRespondent taskRespondent )
        {
            // Only one position is available, so the same alias fills both LastDisplayedQuestion
            // and LastAnsweredQuestion; an out-of-range or null position gives an empty string.
            var lastQuestion = GetQuestionNameFromPosition( taskRespondent.LastCompletedQuestion );

            // ManualDialing becomes true for any non-null, non-zero value, so both null and 0 give
            // false.
            return new Respondent()
            {
                ExternalId = taskRespondent.ExternalId,
                DispositionCode = ConvertResultCodeToDisposition( taskRespondent.ResultCode ),
                TimeZone = ConvertToA4SNamedTimedZone( taskRespondent.TimeZone ),
                Language = ConvertToTextLanguageCode( taskRespondent.Language ),
                LastDisplayedQuestion = lastQuestion,
                LastAnsweredQuestion = lastQuestion,
                Email = GetRespondentEmailFromQuestion( taskRespondent.Answers ),
                Phone = GetRespondentPhoneFromQuestion( taskRespondent.Answers ),
                InterviewDateTime = taskRespondent.LastCallDate,
                Pin = taskRespondent.Pin,
                Active = taskRespondent.Active,
                PanelistId = taskRespondent.PanelistId,

                Answers = taskRespondent.Answers ?? Enumerable.Empty<IAnswer>(),

                RespondentCati = new RespondentCati()
                {
                    CallBackDate = taskRespondent.CallBackDate,
                    ManualDialing = taskRespondent.ManualDialing != null && taskRespondent.ManualDialing != 0
                }
            };
        }

        public IEnumerable<CCRespondent> ConvertToCCRespondents( IEnumerable<Respondent> respondents )
        {
            // ToArray converts every respondent once, up front. Each Answers sequence inside still
            // stays a lazy iterator.
            return ( respondents.Select( respondent => ConvertToCCRespondent( respondent ) ) ).ToArray();
        }

        public CCRespondent ConvertToCCRespondent( Respondent respondent )
        {
            // TryParse leaves id at 0 on failure, so a non-numeric ExternalId such as "abc", or
            // "0", gives a null Id, while "42" is kept as the Id "42".
            var id = 0;
            Int32.TryParse( respondent.ExternalId, out id );
            // ExternalId and Id swap roles here. Phone comes from the TEL answer, not PHONE_SMS. A
            // null Active defaults to true. ManualDialing maps a null RespondentCati to null, and
            // otherwise maps true to 1 and false to 0.
            return new CCRespondent()
            {
                Id = ( id > 0 ? respondent.ExternalId : null ),
                ExternalId = respondent.Id.ToString(),
                PanelistId = respondent.PanelistId,
                ResultCode = GetResultCode( respondent ),
                Completed = respondent.DispositionCode == DispositionCode.Completed,
                LastCallDate = respondent.LastCallDate,
                Phone = GetSpecialQuestionValue( respondent.Answers, "TEL" ),
                TimeZone = ConvertToCCTimeZone( respondent.TimeZone ),
                DialingMode = GetRespondentDialingModeFromQuestion( respondent.Answers ),
                Language = ConvertToLanguageIndex( respondent.Language ),
                LastCompletedQuestion = GetQuestionPositionFromName( respondent.LastAnsweredQuestion ),
                Pin = TrimEmptyPin( respondent.Pin ),
                Active = respondent.Active ?? true,
                Histories = ConvertRespondentHistory( respondent.Histories ),
                Answers = ConvertAnswersToCC( respondent, respondent.Answers ),
                CallBackDate = GetRespondentCallBackFromQuestion( respondent.TimeZone, respondent.Answers ),
                ManualDialing = respondent.RespondentCati == null ? (int?)null : ( respondent.RespondentCati.ManualDialing != false ? 1 : 0 )
            };
        }

        /// <summary>
        /// Question aliases become positions written as strings, so an unknown or empty alias is
        /// stored as "0". The history list is sorted by CallNumber and materialized.
        /// </summary>
        private IEnumerable<IHistory> ConvertRespondentHistory( IEnumerable<History> histories )
        {
            return histories.Select( history => new CCHistory()
            {
                ExternalCallNumber = history.Number,
                CallDate = history.InterviewDateTime,
                PreviousCallDate = history.PreviousInterviewDateTime,
                Result = ConvertDispositionToResultCode( history.Result ),
                Duration = history.Duration,
                StartQuestion = GetQuestionPositionFromName( history.StartQuestion ).ToString(),
                EndQuestion = GetQuestionPositionFromName( history.EndQuestion ).ToString()
            } ).OrderBy( h => h.CallNumber ).ToArray();
        }

        /// <summary>
        /// The comparison ignores case because the code is upper-cased first, so "co" and "CO" both
        /// give Completed. A null or unlisted code gives null. This is the reverse of the switch in
        /// the DispositionCode overload below.
        /// </summary>
        private DispositionCode? ConvertResultCodeToDisposition( string resultCode )
        {
            switch ( resultCode?.ToUpper() )
            {
                case "CO":
                    return DispositionCode.Completed;
                case "W0":
                    return DispositionCode.Dropped;
                case "W4":
                    return DispositionCode.ScreenedOut;
                case "W6":
                    return DispositionCode.Interrupted;
                case "W5":
                    return DispositionCode.OutOfQuota;
                case "RS":
                    return DispositionCode.Reset;
                default:
                    return null;
            }
        }

        /// <summary>
        /// An INT answer takes priority over the disposition. For example, an INT value "W0" is
        /// sent even when the disposition is Completed. The disposition is used only when INT is
        /// missing or empty.
        /// </summary>
        private string GetResultCode( Respondent respondent )
        {
            var resultCode = GetSpecialQuestionValue( respondent.Answers, "INT" );
            if ( string.IsNullOrEmpty( resultCode ) )
            {
                resultCode = ConvertDispositionToResultCode( respondent.DispositionCode );
            }
            return resultCode;
        }

        /// <summary>
        /// The string must hold the enum's numeric value as a byte. For example, "5" casts to
        /// DispositionCode value 5. Text that is not a number, or a value above 255, falls back to
        /// Empty, and Empty maps to an empty string.
        /// </summary>
        private string ConvertDispositionToResultCode( string disposition )
        {
            byte byteValue;
            var dispositionCode = DispositionCode.Empty;
            if ( byte.TryParse( disposition, out byteValue ) )
            {
                dispositionCode = (DispositionCode)byteValue;
            }
            return ConvertDispositionToResultCode( dispositionCode );
        }

        /// <summary>
        /// A null or unlisted disposition gives an empty string, not null.
        /// </summary>
        private string ConvertDispositionToResultCode( DispositionCode? disposition )
        {
            var result = string.Empty;
            if ( disposition.HasValue )
            {
                switch ( disposition )
                {

                    case DispositionCode.Completed:
                        result = "CO";
                        break;

                    case DispositionCode.Dropped:
                        result = "W0";
                        break;

                    case DispositionCode.ScreenedOut:
                        result = "W4";
                        break;

                    case DispositionCode.Interrupted:
                        result = "W6";
                        break;

                    case DispositionCode.OutOfQuota:
                        result = "W5";
                        break;

                    case DispositionCode.Reset:
                        result = "RS";
                        break;

                    default:
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// A zero or negative id, an id missing from the mapping, or a mapped name that the system
        /// does not know all give an empty string. Otherwise the result is the system time zone's
        /// Id.
        /// </summary>
        public string ConvertToA4SNamedTimedZone( int ccTimeZoneId )
        {
            TimeZoneInfo matchedZone = null;
            if ( ccTimeZoneId > 0 )
            {
                if ( ccdata.A4STimeZonesMapping.TryGetValue( ccTimeZoneId, out string timeZoneId ) )
                {
                    try
                    {
                        matchedZone = TimeZoneInfo.FindSystemTimeZoneById( timeZoneId );
                    }
                    catch ( TimeZoneNotFoundException )
                    {

                    }
                }
            }

            if ( matchedZone == null )
            {
                return string.Empty;
            }
            return matchedZone.Id;
        }

        private int ConvertToCCTimeZone( string timeZoneId )
        {
            // This is the reverse of ConvertToA4SNamedTimedZone. The numeric id comes from the
            // project's name lookup.
            return ccdata.GetTimeZoneIdFromName( timeZoneId );
        }

        private string ConvertToTextLanguageCode( int languageIndex )
        {
            // The first language whose Index matches is used. No match gives an empty string.
            return ( ccdata.Languages.Where( lang => lang.Index == languageIndex ).Select( lang => lang.Code ) ).FirstOrDefault() ?? string.Empty;
        }

        private int ConvertToLanguageIndex( string languageCode )
        {
            // Codes are matched without regard to case. No match gives 0, because that is the
            // default for int.
            return ( ccdata.Languages.Where( lang => lang.Code.Equals( languageCode, StringComparison.InvariantCultureIgnoreCase ) ).Select( lang => lang.Index ) ).FirstOrDefault();
        }

        private string GetQuestionNameFromPosition( int? questionPosition )
        {
            string result = string.Empty;
            // Positions are 1-based and the questionnaire index is 0-based. For example, position
            // 1 reads index 0, and a position above QuestionCount is rejected before the lookup.
            if ( questionPosition != null && questionPosition > 0 && questionPosition <= ccdata.Questionnaire.QuestionCount )
            {
                DBQuestion question = ccdata.Questionnaire.GetQuestionByIndex( questionPosition.Value - 1 );
                if ( question != null )
                {
                    result = question.Alias;
                }
            }
            return result;
        }

        private int GetQuestionPositionFromName( string questionName )
        {
            // An empty name or an unknown alias gives 0. This is the same "no question" value that
            // GetQuestionNameFromPosition turns back into an empty string.
            var question = !string.IsNullOrEmpty( questionName ) ? ccdata.Questionnaire.GetQuestionByAlias( questionName ) : null;
            if ( question == null )
            {
                return 0;
            }
            return question.Position;
        }

        private int? GetRespondentDialingModeFromQuestion( IEnumerable<IAnswer> answers )
        {
            int? dialingMode = null;
            var dialingModeStr = GetSpecialQuestionValue( answers, "DIALMODE" );
            int dialingModeValue = 0;
            // A missing or non-numeric DIALMODE value leaves the result null rather than 0.
            if ( dialingModeStr != null && Int32.TryParse( dialingModeStr, out dialingModeValue ) )
            {
                dialingMode = dialingModeValue;
            }
            return dialingMode;
        }

        private string GetRespondentEmailFromQuestion( IEnumerable<IAnswer> answers )
        {
            return GetSpecialQuestionValue( answers, "EMAIL" );
        }

        private string GetRespondentPhoneFromQuestion( IEnumerable<IAnswer> answers )
        {
            return GetSpecialQuestionValue( answers, "PHONE_SMS" );
        }

        private string GetSpecialQuestionValue( IEnumerable<IAnswer> answers, string specialQuestion )
        {
            string specialQuestionValue = null;
            if ( answers != null )
            {
                // VariableName is compared with case sensitivity, and only the first matching
                // answer is used.
                var answer = answers.Where( a => a.VariableName == specialQuestion ).FirstOrDefault();
                if ( answer != null )
                {
                    // Only the first matrix is read. If that matrix has no mentions, the result is
                    // null even when later matrices hold values. Null answers or no matching
                    // answer also give null.
                    specialQuestionValue = answer.Matrices.Select( ma => ma.Mentions.Select( me => me.Value ).FirstOrDefault() ).FirstOrDefault();
                }
            }
            return specialQuestionValue;
        }

        /// <summary>
        /// The CB answer is used first and RV only when CB is absent. Spaces are removed, and the
        /// value must then be exactly twelve digits: year, month, day, hour and minute. The time is
        /// read in the respondent's zone and converted to UTC.
        /// </summary>
        private DateTime? GetRespondentCallBackFromQuestion( string respondentTimeZoneId, IEnumerable<IAnswer> answers )
        {
            DateTime? callBack = null;
            var callBackQuestionValue = GetSpecialQuestionValue( answers, "CB" ) ?? GetSpecialQuestionValue( answers, "RV" );
            DateTime callBackDT;
            if ( callBackQuestionValue != null && DateTime.TryParseExact( callBackQuestionValue.Replace( " ", "" ), "yyyyMMddHHmm", null, DateTimeStyles.None, out callBackDT ) )
            {
                TimeZoneInfo timeZone = null;
                // FindSystemTimeZoneById throws for a null or unknown id. That exception is
                // swallowed so that the server's local zone is used in its place.
                try { timeZone = TimeZoneInfo.FindSystemTimeZoneById( respondentTimeZoneId ); } catch { }
                // TryParseExact with DateTimeStyles.None gives an Unspecified kind, so
                // ConvertTimeToUtc treats the value as wall-clock time in the chosen zone.
                callBack = TimeZoneInfo.ConvertTimeToUtc( callBackDT, timeZone ?? TimeZoneInfo.Local );
                // The result is clamped to the SQL Server datetime range, so a very early or very
                // late value is stored at the range limit.
                if ( callBack < (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue )
                {
                    callBack = (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue;
                }
                else if ( callBack > (DateTime)System.Data.SqlTypes.SqlDateTime.MaxValue )
                {
                    callBack = (DateTime)System.Data.SqlTypes.SqlDateTime.MaxValue;
                }
            }
            return callBack;
        }

        public User ConvertToCCUser(IUser user)
        {
            // LinkedId becomes the Id and the user's own Id becomes ExternalUserId. The numeric
            // time zone goes through the same mapping that respondents use.
            return new User()
            {
                Id = user.LinkedId,
                Context = user.Context,
                ExternalUserId = (int?)user.Id,
                Username = user.Username,
                Password = user.Password,
                Email = user.Email,
                Title = user.Title,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Description = user.Description,
                Language = user.Language,
                TimeZone = ConvertToA4SNamedTimedZone(user.TimeZone),
                Active = user.Active,
                ADAuthentication = user.ADAuthentication
            };
        }

        /// <summary>
        /// This is an iterator, so its work happens only during enumeration. As it runs, it
        /// overwrites the EMAIL answer's value with respondent.Email in place. The incoming answers
        /// come first, then an appended EMAIL answer and an appended TZONE answer where needed.
        /// </summary>
        private IEnumerable<IAnswer> ConvertAnswersToCC( Respondent respondent, IEnumerable<IAnswer> a4sAnswers )
        {
            const string EmailQuestionAlias = "EMAIL";
            const string TimeZoneQuestionAlias = "TZONE";

            bool hasEmailQuestion = QuestionnaireHasQuestion( EmailQuestionAlias );
            bool hasEmailQuestionAnswer = false;
            bool hasTzoneQuestion = QuestionnaireHasQuestion( TimeZoneQuestionAlias );
            bool hasTzoneQuestionAnswer = false;

            foreach ( IAnswer answer in a4sAnswers )
            {
                // Each flag is assigned rather than combined, so when several EMAIL answers
                // appear, the last one decides whether a new EMAIL answer is appended.
                if ( hasEmailQuestion && answer.VariableName.Equals( EmailQuestionAlias ) )
                {
                    hasEmailQuestionAnswer = UpdateAnswerValue( answer, respondent.Email );
                }
                else if ( hasTzoneQuestion && answer.VariableName.Equals( TimeZoneQuestionAlias ) )
                {
                    // An existing TZONE answer is passed through unchanged; only its presence is
                    // recorded.
                    hasTzoneQuestionAnswer = true;
                }
                yield return answer;
            }

            // A missing email answer and a missing time zone answer are each appended.
            if ( hasEmailQuestion && !hasEmailQuestionAnswer )
            {
                // The appended answer uses index 1 for both its matrix and its mention, the shape
                // that GetSpecialQuestionValue reads.
                yield return new Answer()
                {
                    VariableName = EmailQuestionAlias,
                    Matrices = new Matrix[]{
                        new Matrix()
                        {
                            Index = 1,
                            Mentions = new Mention[]
                            {
                                new Mention() // add email
                                {
                                    Index = 1,
                                    Value = respondent.Email
                                }
                            }
                        }
                    }
                };
            }
            if ( hasTzoneQuestion && !hasTzoneQuestionAnswer )
            {
                var tzone = ConvertToCCTimeZone( respondent.TimeZone );
                // Single-digit zone numbers are padded to two characters. For example, 5 becomes
                // "05" and 12 stays "12".
                var tzoneValue = tzone < 10 ? tzone.ToString().PadLeft( 2, '0' ) : tzone.ToString();
                yield return new Answer()
                {
                    VariableName = TimeZoneQuestionAlias,
                    Matrices = new Matrix[]{
                        new Matrix()
                        {
                            Index = 1,
                            Mentions = new Mention[]
                            {
                                new Mention()
                                {
                                    Index = 1,
                                    Value = tzoneValue
                                }
                            }
                        }
                    }
                };
            }
        }

        private bool QuestionnaireHasQuestion( string questionAlias )
        {
            var result = false;
            try
            {
                // Any exception from the lookup is treated as the question being absent.
                result = ccdata.Questionnaire.GetQuestionByAlias( questionAlias ) != null;
            }
            catch
            {
            }
            return result;
        }

        // Assume the answer contains only one matrix with one mention
        private bool UpdateAnswerValue( IAnswer answer, string value )
        {
            // When there is no matrix or no mention, this returns false, and the caller then
            // appends a new EMAIL answer that carries the value.
            var matrix = answer.Matrices.FirstOrDefault();
            if ( matrix != null && matrix.Mentions.FirstOrDefault() != null)
            {
                matrix.Mentions.FirstOrDefault().Value = value;
                return true;
            }
            return false;
        }

        private string TrimEmptyPin( string pin )
        {
            // A null or whitespace-only pin becomes null. Any other pin is trimmed, so " 1234 "
            // becomes "1234".
            return ( !string.IsNullOrWhiteSpace( pin ) ? pin.Trim() : null );
        }
    }
}
