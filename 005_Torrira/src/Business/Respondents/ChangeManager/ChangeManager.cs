/*
 * Queues respondent changes for one project, merges repeated edits, and applies them in a batch.
 * Each change is held twice. changeList keeps registration order and drives execution.
 * changesByRespondentNQuestion, keyed by respondent and then question alias, drives merging and
 * lookups. AddChange and RemoveChange keep both in step. AcceptAllChanges runs Execute on each
 * queued change, removes the ones that succeed and clears the index, then asks the database to
 * recompute quotas when response changes were applied; CancelAllChanges drops everything without
 * touching the database.
 */
using System;
using System.Collections.Generic;
using Torrira.Data;
using Torrira.Common.DataAccessLayer;
using Torrira.Common.Logging;

namespace Torrira.Business.Respondents.ChangeManager
{
    /// <summary>
    /// Summary description for ChangeManager.
    /// </summary>
    [Serializable]
    public class ChangeManager
    {
        /// <summary>
        /// Bucket key under which GetQuestionName files every change that is neither a response
        /// change nor a note change, such as RespondentChange; GetRespondentChange searches this
        /// bucket.
        /// </summary>
        private const string noQuestionSymbol = "#NoQuestionName";
        private readonly int projectId;
        /// <summary>
        /// Sets the execution order for AcceptAllChanges; a change merged into an existing one is
        /// not appended again, so it keeps the position of its first registration.
        /// </summary>
        private readonly List<IChange> changeList = new List<IChange>();

        // dictionary for changes. key - Respondent GUID, value - a dictionary. 
        // The internal dictionary has key - Question Alias, value - list of changes (IChange)
        private readonly Dictionary<string, Dictionary<string, List<IChange>>> changesByRespondentNQuestion
            = new Dictionary<string, Dictionary<string, List<IChange>>>();

        public ChangeManager(int _projectId)
        {
            projectId = _projectId;
        }

        public int ProjectId => projectId;

        /// <summary>
        /// Respondent entries are pruned when their last change is removed, and AcceptAllChanges
        /// clears the whole index, so after that call this is false even for failed changes still
        /// kept in changeList.
        /// </summary>
        public bool HasPendingChanges(string _respondent)
        {
            return changesByRespondentNQuestion.ContainsKey(_respondent);
        }

        /// Returns true if at least one object in the change list requires save
        public bool HasPendingChanges()
        {
            return changeList.Count > 0;
        }

        public void AcceptAllChanges(bool clearChangeList = true)
        {
            List<String> respondetsToRecomputeQuota = new List<string>();
            // Ends up holding the user id of the first successful change of the most recently seen
            // respondent, and that single id is sent for every respondent; e.g. changes by user 5
            // on r1 and then user 7 on r2 give 7.
            int userIdToRecomputeQuota = 0;

            // Iterate over a copy because executed changes are removed from the change list.
            int changesApplied = 0;
            foreach (IChange change in new List<IChange>(changeList))
            {
                // Execute reports failure by returning false; an exception it throws is not caught
                // here and leaves this method before the clearing and quota steps below.
                if (change.Execute())
                {
                    // Only response changes count toward triggering the quota recompute, but the
                    // respondents of every successful change type go into the recompute list.
                    if (change is RespondentResponseChange)
                        changesApplied++;
                    this.RemoveChange(change);
                    if (!respondetsToRecomputeQuota.Contains(change.Respondent))
                    {
                        userIdToRecomputeQuota = change.UserID;
                        respondetsToRecomputeQuota.Add(change.Respondent);
                    }
                }
                else
                {
                    // A failed change stays in changeList unless clearChangeList is true; its
                    // ToString supplies the logged description.
                    VxLogger.Instance.LogError("Error saving change: " + change.ToString());
                }
            }

            if (clearChangeList)
            {
                changeList.Clear();
            }

            // The index is emptied even when some changes failed, so lookups such as GetChanges no
            // longer find them.
            changesByRespondentNQuestion.Clear();
            if (changesApplied > 0)
            {
                // Update quota counter
                UpdateQuotaCounter(respondetsToRecomputeQuota, userIdToRecomputeQuota);
            }
        }

         /// <summary>
         /// Runs the recompute stored procedure once per respondent, each in its own committed
         /// transaction on one shared client. A failure rolls back only the current respondent's
         /// transaction, earlier ones stay committed, and the exception is swallowed; the caller's
         /// list is cleared only when every call succeeds.
         /// </summary>
         void UpdateQuotaCounter(List<string> _respondents, int _userId)
        {
            VxDbClient _myProjectClient = null;
            try
            {
                _myProjectClient = BaseBusinessClass.CreateProjectDbClient(ProjectId);

                foreach (string respondent in _respondents)
                {
                    _myProjectClient.BeginTransaction();
                    // Define parameters for query
                    VxDbParameter[] myParameters = { new VxDbParameter(VxDbType.Parameterized, "@projectId", ProjectId),
                                                     new VxDbParameter(VxDbType.Parameterized, "@userId", _userId),
                                                     new VxDbParameter(VxDbType.Parameterized, "@ResRespondent", respondent)
                                                 };
                    _myProjectClient.ExecuteNonQueryStoredProc("Sp_recomputestratumandquotasrespondent", myParameters);
                    _myProjectClient.CommitTransaction();
                }
                _respondents.Clear();
            }
            catch (Exception)
            {
                if (_myProjectClient != null)
                {
                    _myProjectClient.RollBackTransaction();
                }
            }
            finally
            {
                if (_myProjectClient != null)
                {
                    _myProjectClient.Dispose();
                    _myProjectClient.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Response and note changes are filed under their QuestionAlias and everything else under
        /// noQuestionSymbol; the alias becomes a dictionary key in AddChange, so it must not be
        /// null.
        /// </summary>
        private string GetQuestionName(IChange _changeInfo)
        {
            string questionName = noQuestionSymbol;

            // the question name is taken from different change objects in 2 ways:

            // Respondent Response Change - question name is stored in the field
            var respChange = _changeInfo as RespondentResponseChange;
            if (respChange != null)
            {
                questionName = respChange.QuestionAlias;
            }
            else
            {
                // Respondent Note Change - question name is stored in the field
                var resNoteChange = _changeInfo as RespondentNoteChange;
                if (resNoteChange != null)
                {
                    questionName = resNoteChange.QuestionAlias;
                }
            }

            return questionName;
        }

        /// <summary>
        /// Merges _changeInfo into a matching queued change when there is one, and otherwise stores
        /// it in both collections; after a merge the passed object is not kept, and later calls see
        /// the older object with the updated values.
        /// </summary>
        private void AddChange(IChange _changeInfo)
        {
            // look for existing at deep levels
            if (!changesByRespondentNQuestion.ContainsKey(_changeInfo.Respondent))
            {
                changesByRespondentNQuestion.Add(_changeInfo.Respondent, new Dictionary<string, List<IChange>>());
            }

            string questionName = GetQuestionName(_changeInfo);
            if (!changesByRespondentNQuestion[_changeInfo.Respondent].ContainsKey(questionName))
            {
                changesByRespondentNQuestion[_changeInfo.Respondent].Add(questionName, new List<IChange>());
            }

            bool alreadyExistingChange = false;

            // Note changes match neither branch because RespondentNoteChange is neither a
            // RespondentResponseChange nor a RespondentChange, so each note change is queued on
            // its own.
            foreach (IChange existingInfo in changesByRespondentNQuestion[_changeInfo.Respondent][questionName])
            {
                if (_changeInfo is RespondentResponseChange)
                {
                    var _existingInfo = existingInfo as RespondentResponseChange;
                    // Same respondent, question, matrix and mention: new non-null values win, but
                    // previous values already recorded are kept; e.g. an edit "1"→"2" followed by
                    // "2"→"3", with previous values set by the caller, leaves one change with
                    // PreviousContent "1" and Content "3".
                    if (_existingInfo != null && _existingInfo.MatrixIndex == ((RespondentResponseChange)_changeInfo).MatrixIndex &&
                        _existingInfo.MentionIndex == ((RespondentResponseChange)_changeInfo).MentionIndex)
                    {
                        string _content = ((RespondentResponseChange)_changeInfo).Content;
                        string _openEnd = ((RespondentResponseChange)_changeInfo).OpenEnd;
                        string _prevContent = ((RespondentResponseChange)_changeInfo).PreviousContent;
                        string _prevOpenEnd = ((RespondentResponseChange)_changeInfo).PreviousOpenEnd;

                        if (_content != null)
                            _existingInfo.Content = _content;
                        if (_openEnd != null)
                            _existingInfo.OpenEnd = _openEnd;
                        if (_existingInfo.PreviousContent == null && _prevContent != null)
                            _existingInfo.PreviousContent = _prevContent;
                        if (_existingInfo.PreviousOpenEnd == null && _prevOpenEnd != null)
                            _existingInfo.PreviousOpenEnd = _prevOpenEnd;

                        alreadyExistingChange = true;
                        break;
                    }
                }
                else if (_changeInfo is RespondentChange)
                {
                    var _existingInfo = existingInfo as RespondentChange;
                    // Same field: NewValue and Tag are replaced even with null, while OldValue
                    // keeps the first value recorded.
                    if (_existingInfo != null && _existingInfo.Field == ((RespondentChange)_changeInfo).Field)
                    {
                        _existingInfo.NewValue = ((RespondentChange)_changeInfo).NewValue;
                        _existingInfo.Tag = ((RespondentChange)_changeInfo).Tag;
                        if (_existingInfo.OldValue == null)
                            _existingInfo.OldValue = ((RespondentChange)_changeInfo).OldValue;
                        alreadyExistingChange = true;
                        break;
                    }
                }
            }

            // A bucket created above either holds a matching change or receives this one here, so
            // no empty bucket is left behind.
            if (!alreadyExistingChange)
            {
                changesByRespondentNQuestion[_changeInfo.Respondent][questionName].Add(_changeInfo);
                // add to the work list
                changeList.Add(_changeInfo);
            }
        }
        /// <summary>
        /// Removes a specific change from the stored changes.
        /// </summary>
        public void RemoveChange(IChange _changeInfo)
        {
            // None of these classes overrides Equals, so removal matches by reference; after a
            // merge the caller must pass the older, stored object.
            changeList.Remove(_changeInfo);
            if (changesByRespondentNQuestion.ContainsKey(_changeInfo.Respondent))
            {
                // The bucket is found again through GetQuestionName, so QuestionAlias must not
                // change between adding and removing the change.
                string questionName = GetQuestionName(_changeInfo);
                if (changesByRespondentNQuestion[_changeInfo.Respondent].ContainsKey(questionName))
                {
                    changesByRespondentNQuestion[_changeInfo.Respondent][questionName].Remove(_changeInfo);

                    // remove the dictionary in case there are no changes to the specific question.
                    if (changesByRespondentNQuestion[_changeInfo.Respondent][questionName].Count == 0)
                    {
                        changesByRespondentNQuestion[_changeInfo.Respondent].Remove(questionName);
                    }

                    // remove the respondent from changes collection if there were no changes of any type.
                    if (changesByRespondentNQuestion[_changeInfo.Respondent].Count == 0)
                    {
                        changesByRespondentNQuestion.Remove(_changeInfo.Respondent);
                    }
                }
            }
        }

        /// <summary>
        /// The most recently appended change, or null when the queue is empty.
        /// </summary>
        private IChange LastChange
        {
            get
            {
                if (changeList.Count > 0)
                {
                    int lastIndex = changeList.Count - 1;
                    return changeList[lastIndex];
                }
                return null;
            }
        }


        /// <summary>
        /// Returns latest change as a string 
        /// </summary>
        /// <returns></returns>
        public string LatestChangeInfo()
        {
            // Returns string.Empty rather than null when nothing is queued.
            IChange lastElem = LastChange;
            if (lastElem != null)
                return lastElem.ToString();
            return string.Empty;
        }

        /// <summary>
        /// Gets the changes count in list
        /// </summary>
        public int ChangeCount => changeList.Count;

        /// <summary>
        /// Removes all saved changes without applying them
        /// </summary>
        public void CancelAllChanges()
        {
            // Nothing is executed or rolled back in the database; only the in-memory queue and
            // index are emptied.
            changeList.Clear();
            changesByRespondentNQuestion.Clear();
        }

        /// <summary>
        /// Registers a change.
        /// </summary>
        /// <param name="_respondent">
        ///		responder GUID that was changed
        /// </param>
        /// <param name="_changeInfo">
        ///		change specific data
        /// </param>
        public void CreateChange(string _respondent, IChange _changeInfo)
        {
            // Goes through AddChange, so a change matching a queued one is merged into it instead
            // of being added.
            AddChange(_changeInfo);
        }


        /// <summary>
        /// Returns a copy of the list of all changes.
        /// </summary>
        public List<IChange> ChangeList => new List<IChange>(changeList);

        /// <summary>
        /// Returns all changes stored for a respondent.
        /// </summary>
        /// <param name="_respondent">
        ///		respondent GUID to look for
        /// </param>
        /// <returns>
        ///		the changes of the respondent, or null if there are none
        /// </returns>
        public List<IChange> GetChanges(string _respondent)
        {
            // Builds a new list from every question bucket of the respondent; the changes inside
            // are the queued objects themselves.
            var allChanges = new List<IChange>();
            if (changesByRespondentNQuestion.ContainsKey(_respondent))
            {
                foreach (var changesForQ in changesByRespondentNQuestion[_respondent].Values)
                {
                    allChanges.AddRange(changesForQ);
                }
                return allChanges;
            }
            return null;
        }

        public List<IChange> GetChanges(string _respondent, string _questionAlias)
        {
            // Null or empty keys are rejected before the lookup, because a Dictionary throws on a
            // null key.
            if (string.IsNullOrEmpty(_respondent) || string.IsNullOrEmpty(_questionAlias))
                return null;

            if (changesByRespondentNQuestion.ContainsKey(_respondent) && changesByRespondentNQuestion[_respondent].ContainsKey(_questionAlias))
            {
                // Returns the internal bucket itself, so adding to or removing from it bypasses
                // changeList and the pruning done by RemoveChange.
                return changesByRespondentNQuestion[_respondent][_questionAlias];
            }
            return null;
        }
        public RespondentResponseChange GetChange(string _respondent, string _questionAlias, long _matrix, int _mention)
        {
            // AddChange merges changes with equal matrix and mention indexes, so the first match
            // returned here is the one AddChange kept.
            var changesForQuestion = GetChanges(_respondent, _questionAlias);
            if (changesForQuestion != null)
            {
                foreach (var change in changesForQuestion)
                {
                    var rrChange = change as RespondentResponseChange;
                    if (rrChange != null && rrChange.MatrixIndex == _matrix && rrChange.MentionIndex == _mention)
                    {
                        return rrChange;
                    }
                }
            }
            return null;
        }

        public RespondentChange GetRespondentChange(string _respondent, RespondentFieldChange _respondentField)
        {
            // Respondent field changes live in the noQuestionSymbol bucket, and merging by Field
            // in AddChange leaves one change per field.
            var respondentChanges = GetChanges(_respondent, noQuestionSymbol);
            if (respondentChanges == null)
                return null;
            foreach (IChange c in respondentChanges)
            {
                var rChange = c as RespondentChange;
                if (rChange != null && rChange.Field == _respondentField)
                {
                    return rChange;
                }
            }
            return null;
        }

        public RespondentNoteChange GetRespondentNoteChange(string _respondent, string _qAlias, uint _intervId, DateTime _utcTime)
        {
            var changesForQuestion = GetChanges(_respondent, _qAlias);
            if (changesForQuestion != null)
            {
                foreach (IChange c in changesForQuestion)
                {
                    RespondentNoteChange nChange = c as RespondentNoteChange;
                    if (nChange != null)
                    {
                        // Both keys must match exactly, the time by DateTime equality; note
                        // changes are never merged, so several may match and the first one queued
                        // is returned.
                        if (nChange.InterviewerId == _intervId && nChange.QuestionUTCTime == _utcTime)
                        {
                            return nChange;
                        }
                    }
                }
            }

            return null;
        }

        public bool IsChangesAffectingQuotasIntegrity()
        {
            return false;
        }
    }
}
