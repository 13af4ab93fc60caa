/*
 * Data shapes for respondents exchanged with Acuity4: the full respondent record with its call
 * history, answers and CATI details, small id link and batch types, and result wrappers for
 * respondent lists, id lists and A4S-to-Command-Center id mappings. The types hold data only.
 * Answers are typed through IAnswer, so reading them with Json.NET needs a converter such as
 * AnswerConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torrira.Service.IntegrationService.Proxies.Acuity4DTO
{
    /// <summary>
    /// Language and TimeZone are free strings here, while CCRespondent holds both as integer ids.
    /// </summary>
    public class Respondent
    {
        #region Properties

        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string Phone { get; set; }
        [DataMember]
        public string Language { get; set; }
        [DataMember]
        public string TimeZone { get; set; }
        [DataMember]
        public DateTime? InterviewDateTime { get; set; }
        [DataMember]
        public DispositionCode? DispositionCode { get; set; }
        [DataMember]
        public string FirstAnsweredQuestion { get; set; }
        [DataMember]
        public string LastAnsweredQuestion { get; set; }
        [DataMember]
        public string LastDisplayedQuestion { get; set; }
        [DataMember]
        public DateTime? LastCallDate { get; set; }
        [DataMember]
        public IEnumerable<History> Histories { get; set; }
        [DataMember]
        public IEnumerable<IAnswer> Answers { get; set; }
        public string Host { get; set; }
        public string Referrer { get; set; }
        public string UserAgent { get; set; }
        [DataMember]
        public string Pin { get; set; }
        [DataMember]
        public bool? Active { get; set; }

        [DataMember]
        public string ExternalId { get; set; }
        [DataMember]
        public int? PanelistId { get; set; }
        [DataMember]
        public RespondentCati RespondentCati { get; set; }

        #endregion
    }

    /// <summary>
    /// Links an integer respondent id to a string ExternalId.
    /// </summary>
    public class RespondentLink
    {
        #region Properties

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string ExternalId { get; set; }

        #endregion
    }

    /// <summary>
    /// One timestamp applies to every id in Ids.
    /// </summary>
    public class RespondentBatch
    {
        #region Properties

        [DataMember]
        public int[] Ids { get; set; }

        [DataMember]
        public DateTime DateTime { get; set; }

        #endregion
    }

    /// <summary>
    /// One entry of a respondent's Histories; its fields match CCHistory, which uses call-oriented
    /// names for the same data.
    /// </summary>
    public class History
    {
        #region Properties

        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public DateTime InterviewDateTime { get; set; }
        [DataMember]
        public DateTime? PreviousInterviewDateTime { get; set; }
        [DataMember]
        public string Result { get; set; }
        [DataMember]
        public int Duration { get; set; }
        [DataMember]
        public string StartQuestion { get; set; }
        [DataMember]
        public string EndQuestion { get; set; }

        #endregion
    }

    /// <summary>
    /// ManualDialing is a plain bool here, whereas CCRespondent keeps it as a nullable int.
    /// </summary>
    public class RespondentCati
    {
        #region Properties

        [DataMember]
        public DateTime? CallBackDate { get; set; }

        [DataMember]
        public bool ManualDialing { get; set; }

        #endregion
    }

    #region Respondent Results

    public class RespondentResult
    {
        #region Properties

        public IEnumerable<Respondent> Respondents { get; set; }

        #endregion
    }

    /// <summary>
    /// Ids only, without full respondent records, plus a nullable timestamp.
    /// </summary>
    public class RespondentIdsResult
    {
        #region Properties

        public IEnumerable<int> RespondentIds { get; set; }
        public DateTime? LastestModifiedDateTime { get; set; }

        #endregion
    }

    public class RespondentBatchResult
    {
        #region Properties

        public IEnumerable<RespondentMap> RespondentIdsMapping { get; set; }

        #endregion
    }

    /// <summary>
    /// Maps one respondent between the two systems: A4SID is the integer Acuity4 id, CCID a string
    /// like CCRespondent.Id, and SyncStatus records the synchronization status of the pair.
    /// </summary>
    public class RespondentMap
    {
        #region Propereties

        public int A4SID { get; set; }

        public string CCID { get; set; }

        public RespondentSyncStatus SyncStatus { get; set; }

        #endregion
    }

    #endregion
}
