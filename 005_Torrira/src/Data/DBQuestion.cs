/*
 * Represents one question of a questionnaire and reads its settings, choice codes and labels from
 * the database on first use, keeping each result in a field so later reads skip the query. The
 * question row, the choices table and the choice labels table are each loaded by their own Assert
 * or Load method under the shared syncRoot lock. Values passed to the constructor fill the same
 * caches, so those properties never query. When IsTransactionalMode is set, edit calls go to a
 * DBQuestionTransac helper, and label getters and ChoiceCount include its pending changes ahead of
 * or alongside the stored data. Validate checks a space-separated answer against the input mask
 * and the stored choice codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrira.Data.Questionnaire;
using System.Data;
using System.Data.SqlClient;
using Torrira.Common.DataAccessLayer;

namespace Torrira.Data
{
    [Serializable()]
    public class DBQuestion : DBQuestionnaireVariable
    {
        #region Private

        /// <summary>
        /// Gates the edit methods and the pending-data lookups; while false, the edit methods do
        /// nothing and getters use stored data only.
        /// </summary>
        private bool isTransactionalMode;
        /// <summary>
        /// Holds pending edits for this question; built in the constructor from the alias and
        /// questionnaire id.
        /// </summary>
        private DBQuestionTransac dbQuestionTransac;
        /// <summary>
        /// The question's row from the Question table; stays null until AssertQuestionData finds a
        /// row, so a question with no row is queried again on every access.
        /// </summary>
        private DataRow questionData;
        /// <summary>
        /// Single lock shared by all the lazy loaders and per-key caches in this instance.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Question text rows keyed by language code, filled by GetQuestionLabels.
        /// </summary>
        private Hashtable labels = new Hashtable();
        private int questionnaireId;
        /// <summary>
        /// Rows of QuestionCode for this question ordered by position, so a row index is the
        /// choice's position order.
        /// </summary>
        private DataTable choices;
        /// <summary>
        /// Choice labels keyed by code and language, so Rows.Find can take both values.
        /// </summary>
        private DataTable choicesLabels;
        #endregion
        #region cached options

        //Cache for the properties which are unchaging in the Question.
        private readonly Dictionary<int, int> cachedMatrixLenghtByLevel = new Dictionary<int, int>();

        /// <summary>
        /// Choice codes keyed by row index in the choices table, filled by GetChoiceCode.
        /// </summary>
        private readonly Dictionary<int, string> cachedChoiceCode = new Dictionary<int, string>();

        /// <summary>
        /// int.MinValue means the stored count is not known yet; any other value is used as is.
        /// </summary>
        private int choiceCountCached = int.MinValue;
        /// <summary>
        /// Zero means LevelCount has not been worked out yet, since a computed count is at least 1.
        /// </summary>
        private int cachedLevelCount;
        /// <summary>
        /// Null means not loaded; an empty string read from the database is cached like any other
        /// value.
        /// </summary>
        private string chachedMask;
        private bool? cachedHasOpenend;
        private int? cachedCodeWidth;
        private string cachedUBoundary;
        private string cachedLBoundary;
        private int? cachedMatrixLength;
        private int? cachedMatrixNo;
        private int? cachedMaxAnswer;
        private DataTable cachedChoices;

        #endregion

        /// <summary>
        /// Optional arguments pre-fill the caches; a null argument, or int.MinValue for
        /// choiceCount, leaves that property to be read from the database on first use.
        /// </summary>
        public DBQuestion(int _questionnaireId, string _alias, int choiceCount = int.MinValue
            , string mask = null, bool? hasOpenEnd = null, int? CodeWidth = null, string uBound = null, string lBound = null, int? maxAnswer = null, int? matrixNo = null, int? matrixLength = null) : base(_alias, _alias)
        {
            // Must be set before the helper below is built, since QuestionnaireDBId returns this
            // field.
            questionnaireId = _questionnaireId;
            choiceCountCached = choiceCount;

            chachedMask = mask;
            cachedHasOpenend = hasOpenEnd;
            cachedCodeWidth = CodeWidth;
            cachedLBoundary = lBound;
            cachedUBoundary = uBound;
            cachedMaxAnswer = maxAnswer;

            cachedMatrixLength = matrixLength;
            cachedMatrixNo = matrixNo;

            // Built after questionnaireId is assigned so the helper gets the real id rather than
            // 0.
            dbQuestionTransac = new DBQuestionTransac(Alias, QuestionnaireDBId);
        }

        /// <summary>
        /// Empties the cached tables and dictionaries and drops the references when the object is
        /// finalized.
        /// </summary>
        ~DBQuestion()
        {
            questionData = null;
            if (labels != null)
            {
                labels.Clear();
            }
            if (choices != null)
            {
                choices.Clear();
            }
            choices = null;
            if (choicesLabels != null)
            {
                choicesLabels.Clear();
            }
            choicesLabels = null;

            if (cachedMatrixLenghtByLevel != null)
            {
                cachedMatrixLenghtByLevel.Clear();
            }

            if (cachedChoiceCode != null)
            {
                cachedChoiceCode.Clear();
            }

            dbQuestionTransac = null;
        }

        /// <summary>
        /// Returns the text row for one language, querying sp_GetQuestionTexts once and caching the
        /// row; returns null when the procedure yields no rows.
        /// </summary>
        private DataRow GetQuestionLabels(string _language)
        {
            DataRow ret;
            // First read happens outside the lock; a miss is resolved inside it.
            ret = (DataRow)labels[_language];
            lock (syncRoot)
            {
                if (ret == null)
                {
                    Torrira.Common.DataAccessLayer.VxDbClient db = BaseBusinessClass.CreateSystemDbClient();
                    VxDbParameter[] par = new VxDbParameter[3];
                    par[0] = new VxDbParameter(VxDbType.Int, "@QuestionnaireId", questionnaireId);
                    par[1] = new VxDbParameter(VxDbType.Int, "@Alias", Alias);
                    par[2] = new VxDbParameter(VxDbType.Int, "@Language", _language);

                    DataSet ds = db.ExecuteStoredProc("sp_GetQuestionTexts", par);

                    if (ds.Tables[0].Rows.Count > 0)
                        ret = ds.Tables[0].Rows[0];

                    // A null result is stored too, but a null entry reads back as a miss, so a
                    // language with no text row is queried again on each call.
                    labels[_language] = ret;
                }
            }
            return ret;
        }
        #region Lazy support

        /// <summary>
        /// Loads the choices table on first use; the lock keeps two threads from loading it at
        /// once.
        /// </summary>
        private void AssertChoices()
        {
            lock (syncRoot)
            {
                if (choices == null)
                {
                    LoadChoices();
                }
            }
        }

        /// <summary>
        /// Loads the choice labels table on first use under the same lock.
        /// </summary>
        private void AssertChoicesLabels()
        {
            lock (syncRoot)
            {
                if (choicesLabels == null)
                {
                    LoadChoicesLabels();
                }
            }
        }

        /// <summary>
        /// Loads the question row on first use; if no row matches, questionData stays null and the
        /// next call queries again.
        /// </summary>
        private void AssertQuestionData()
        {
            lock (syncRoot)
            {

                if (questionData == null)
                {
                    Torrira.Common.DataAccessLayer.VxDbClient db = BaseBusinessClass.CreateSystemDbClient();
                    DataTable dt = db.ExecuteQuery("SELECT * FROM Question WHERE questionnaire=" + questionnaireId.ToString() + " AND Alias=@alias", new VxDbParameter(VxDbType.Int, "alias", Alias)).Tables[0];
                    if (dt.Rows.Count > 0)
                        questionData = dt.Rows[0];
                }
            }
        }

        #endregion


        /// <summary>
        /// True when this question's alias is a key of the questionnaire's series map;
        /// AssertQuestionSerie is called first so the map is built before it is read.
        /// </summary>
        public bool IsFirstQuestionSerie
        {
            get
            {
                QuestionnaireManager.GetQuestionnaire(questionnaireId).AssertQuestionSerie();
                return QuestionnaireManager.GetQuestionnaire(questionnaireId).QuestionSeries.ContainsKey(Alias);
            }
        }

        /// <summary>
        /// Fills choices with every QuestionCode row of this question, ordered by position.
        /// </summary>
        private void LoadChoices()
        {
            Torrira.Common.DataAccessLayer.VxDbClient db = BaseBusinessClass.CreateSystemDbClient();

            this.choices = db.ExecuteQuery("select * from QuestionCode where questionnaire=" + questionnaireId.ToString() + " and Alias=@alias order by position",
                                            new VxDbParameter(VxDbType.Int, "alias", Alias)).Tables[0];
        }

        /// <summary>
        /// Fills choicesLabels from sp_GetQuestionChoiceLabels for all languages at once.
        /// </summary>
        private void LoadChoicesLabels()
        {
            Torrira.Common.DataAccessLayer.VxDbClient db = BaseBusinessClass.CreateSystemDbClient();
            VxDbParameter[] par = new VxDbParameter[2];
            par[0] = new VxDbParameter(VxDbType.Int, "@QuestionnaireId", questionnaireId);
            par[1] = new VxDbParameter(VxDbType.Int, "@Alias", Alias);

            DataSet ds = db.ExecuteStoredProc("sp_GetQuestionChoiceLabels", par);
            // Constraint checking is turned off on the dataset before the composite key is set
            // below.
            ds.EnforceConstraints = false;
            this.choicesLabels = ds.Tables[0];
            // The code and language key is what lets GetChoiceLabel find a label with Rows.Find.
            choicesLabels.PrimaryKey = new DataColumn[2] { choicesLabels.Columns["code"], choicesLabels.Columns["language"] };
        }

        #region Transactionnal mode methods

        /// <summary>
        /// Records a label change for one choice in one language; outside transactional mode the
        /// call does nothing.
        /// </summary>
        public void ChangeChoiceLabel(string _choiceCode, string _languageId, string _choiceLabel, int _userId)
        {
            if (isTransactionalMode)
            {
                this.dbQuestionTransac.ChangeChoiceLabel(_choiceCode, _languageId, _choiceLabel, _userId);
            }
        }

        /// <summary>
        /// Passes the new label to the helper's AddNewCode in the questionnaire's primary language.
        /// </summary>
        public void ChangeCodeLabel(string _code, string _codeLabel, int _userId)
        {
            if (isTransactionalMode)
            {
                dbQuestionTransac.AddNewCode(_code, QuestionnaireManager.GetQuestionnaire(questionnaireId).PrimaryLanguage, _codeLabel, _userId);
            }
        }

        /// <summary>
        /// Removes the code through the helper in the primary language; does nothing outside
        /// transactional mode.
        /// </summary>
        public void RemoveCode(string _code, int _userId)
        {
            if (isTransactionalMode)
            {
                dbQuestionTransac.RemoveCode(_code, QuestionnaireManager.GetQuestionnaire(questionnaireId).PrimaryLanguage, _userId);
            }
        }

        /// <summary>
        /// Adds a code with its label in the primary language; other languages go through
        /// ChangeChoiceLabel.
        /// </summary>
        public void AddNewCode(string _choiceCode, string _choiceLabel, int _userId)
        {
            if (isTransactionalMode)
            {
                this.dbQuestionTransac.AddNewCode(_choiceCode, QuestionnaireManager.GetQuestionnaire(questionnaireId).PrimaryLanguage, _choiceLabel, _userId);
            }
        }

        /// <summary>
        /// Records a pending question message for one language, read back first by GetMessage.
        /// </summary>
        public void AddNewMessage(string _language, string _message, int _userId)
        {
            if (isTransactionalMode)
            {
                this.dbQuestionTransac.AddNewMessage(_language, _message, _userId);
            }
        }

        /// <summary>
        /// Records a pending short label, read back first by GetShortLabel.
        /// </summary>
        public void AddNewShortLabel(string _language, string _shortLabel, int _userId)
        {
            if (isTransactionalMode)
            {
                this.dbQuestionTransac.AddNewShortLabel(_language, _shortLabel, _userId);
            }
        }

        /// <summary>
        /// Records a pending long label, read back first by GetLongLabel.
        /// </summary>
        public void AddNewLongLabel(string _language, string _longLabel, int _userId)
        {
            if (isTransactionalMode)
            {
                this.dbQuestionTransac.AddNewLongLabel(_language, _longLabel, _userId);
            }
        }

        #endregion

        /// <summary>
        /// Stored choice count plus, in transactional mode, the helper's pending count; for example
        /// 5 stored codes and 2 pending give 7.
        /// </summary>
        public int ChoiceCount
        {
            get
            {
                int i = 0;
                if (isTransactionalMode)
                {
                    i = dbQuestionTransac.GetPendingChoiceCount(0);
                }

                // Queries only while the sentinel is still set, so a count passed to the
                // constructor is never checked against the table.
                if (choiceCountCached == int.MinValue)
                {
                    Torrira.Common.DataAccessLayer.VxDbClient db = BaseBusinessClass.CreateSystemDbClient();
                    choiceCountCached = (int)db.ExecuteQuery("select count(*) from QuestionCode where questionnaire=" + questionnaireId.ToString() + " and Alias=@alias ",
                                                        new VxDbParameter(VxDbType.Int, "alias", Alias)).Tables[0].Rows[0][0];
                }
                return choiceCountCached + i;
            }
        }

        #region DBQuestion's params

        /// <summary>
        /// Get indication if choices must be layout vertically
        /// </summary>
        public bool ChoicesVerticalLayout
        {
            get
            {
                this.AssertQuestionData();
                return VxDataSetAccessor.GetFieldBoolValue(questionData, "ChoicesVerticalLayout", false);
            }
        }
        /// <summary>
        /// Gets the choices column count for multiple column presentation
        /// </summary>
        public int ChoicesColumnCount
        {
            get
            {
                this.AssertQuestionData();
                return VxDataSetAccessor.GetFieldIntValue(questionData, "ChoicesColumnCount", 0);
            }
        }
        /// <summary>
        /// Gets the choices ordering presentation.
        /// </summary>
        public int ChoicesOrderPresentation
        {
            get
            {
                this.AssertQuestionData();
                return VxDataSetAccessor.GetFieldIntValue(questionData, "ChoicesOrderPresentation", 0);
            }
        }
        /// <summary>
        /// Get the alias of the list used to synchronize choice ordering.
        /// </summary>
        public string ChoicesOrderSyncWith
        {
            get
            {
                this.AssertQuestionData();
                return VxDataSetAccessor.GetFieldStringValue(questionData, "ChoicesOrderSyncWith", null);
            }
        }
        /// <summary>
        /// Get Position up to which choices must be eliminated (0 for none)
        /// </summary>
        public int EliminateChoicesUpTo
        {
            get
            {
                this.AssertQuestionData();
                return VxDataSetAccessor.GetFieldIntValue(questionData, "EliminateChoicesUpTo", 0);
            }
        }



        /// <summary>
        /// Get label of the question(or alias if no question defined) corresponding to the criteria used to eliminate   
        /// </summary>
        public string EliminateChoicesAccordingTo
        {
            get
            {
                this.AssertQuestionData();
                return VxDataSetAccessor.GetFieldStringValue(questionData, "EliminateChoicesAccordingTo", null);
            }
        }
        #endregion



        /// <summary>
        /// Tells whether a code is a stored choice of this question, caching each answer per code,
        /// false included.
        /// </summary>
        public bool IsChoiceCodeExist(string _choiceCode)
        {
            bool val;
            lock (syncRoot)
            {
                // Lookup and insert both happen inside the lock so two threads cannot add the same
                // key.
                if (!this.IsChoiceCodeExistCache.TryGetValue(_choiceCode, out val))
                {
                    Torrira.Common.DataAccessLayer.VxDbClient db = BaseBusinessClass.CreateSystemDbClient();
                    val = (int)db.ExecuteQuery("select count(*) from QuestionCode where questionnaire=" + questionnaireId.ToString() + " and Alias=@alias AND Code=@code ",
                                                            new VxDbParameter(VxDbType.Int, "alias", Alias),
                                                            new VxDbParameter(VxDbType.Int, "code", _choiceCode)).Tables[0].Rows[0][0] > 0;
                    IsChoiceCodeExistCache.Add(_choiceCode, val);
                }

            }
            return val;
        }

        public DataTable GetChoices(string _language)
        {
            return GetChoices(_language, false);
        }

        /// <summary>
        /// Per-code results of IsChoiceCodeExist; an entry stays for the life of the object.
        /// </summary>
        private Dictionary<string, bool> IsChoiceCodeExistCache = new Dictionary<string, bool>();

        /// <summary>
        /// Builds a fresh in-memory table with one row per stored choice, its label in the asked
        /// language and its attribute flags; stored rows have IsNewCode false.
        /// </summary>
        public DataTable GetChoices(string _language, bool _includeNewPendingChoices)
        {
            this.AssertChoices();

            DataTable dt = new DataTable("Choices");
            dt.Columns.Add(new DataColumn("Code", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("Label", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("Language", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("IsNewCode", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("SkipTo", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("AttR", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("AttC", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("AttF", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("AttI", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("AttO", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("AttN", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("AttX", Type.GetType("System.Boolean")));
            dt.Columns.Add(new DataColumn("AttD", Type.GetType("System.Boolean")));

            this.AssertQuestionData();
            // The row count comes from the loaded choices table, not from the question's
            // ChoiceCount column, so every loaded code is listed.
            for (int i = 0; i < choices.Rows.Count; i++)
            {
                DataRow newRow = dt.NewRow();
                newRow["Code"] = GetChoiceCode(i);
                // Goes through GetChoiceCode and GetChoiceLabel, so the label falls back to the
                // primary language, then to an empty string.
                newRow["Label"] = GetChoiceLabel(i, _language);
                newRow["Language"] = _language;
                newRow["IsNewCode"] = false;
                newRow["SkipTo"] = VxDataSetAccessor.GetFieldStringValue(choices.Rows[i], "SkipTo", String.Empty);
                newRow["AttR"] = VxDataSetAccessor.GetFieldBoolValue(choices.Rows[i], "AttR", false);
                newRow["AttC"] = VxDataSetAccessor.GetFieldBoolValue(choices.Rows[i], "AttC", false);
                newRow["AttF"] = VxDataSetAccessor.GetFieldBoolValue(choices.Rows[i], "AttF", false);
                newRow["AttI"] = VxDataSetAccessor.GetFieldBoolValue(choices.Rows[i], "AttI", false);
                newRow["AttO"] = VxDataSetAccessor.GetFieldBoolValue(choices.Rows[i], "AttO", false);
                newRow["AttN"] = VxDataSetAccessor.GetFieldBoolValue(choices.Rows[i], "AttN", false);
                newRow["AttX"] = VxDataSetAccessor.GetFieldBoolValue(choices.Rows[i], "AttX", false);
                newRow["AttD"] = VxDataSetAccessor.GetFieldBoolValue(choices.Rows[i], "AttD", false);
                dt.Rows.Add(newRow);
            }

            // Pending choices are added by the helper into the same table after the stored ones.
            if (_includeNewPendingChoices == true)
            {
                dbQuestionTransac.GetPendingChoices(dt, questionnaireId, Alias);
            }

            // Marks every row unchanged, so callers see no added rows in the table's change
            // tracking.
            dt.AcceptChanges();

            return dt;
        }


        /// <summary>
        /// Turns a numeric language into its two-character code; for example 3 becomes "03" and 12
        /// stays "12".
        /// </summary>
        public DataTable GetChoices(int language, bool _includeNewPendingChoices)
        {
            return GetChoices(language.ToString().PadLeft(2, '0'), _includeNewPendingChoices);
        }

        /// <summary>
        /// Asks the helper to fill a new table with pending choices between two languages and
        /// returns the table it gives back.
        /// </summary>
        public DataTable GetPendingChoices(string _languageFrom, string _languageTo)
        {
            DataTable dt = new DataTable("Choices");
            dt = dbQuestionTransac.GetPendingChoices(dt, _languageFrom, _languageTo);

            return dt;
        }

        /// <summary>
        /// Returns the code at a row index of the position-ordered choices, or an empty string when
        /// the index is past the last row.
        /// </summary>
        public string GetChoiceCode(int _index)
        {
            this.AssertChoices();
            string code = "";
            lock (syncRoot)
            {
                // A hit returns straight from inside the lock; the lock is released on return.
                if (cachedChoiceCode.ContainsKey(_index)) { return this.cachedChoiceCode[_index]; }

                // Out-of-range indexes are not cached, so a later load with more rows is not
                // hidden.
                if (_index >= choices.Rows.Count) { return ""; }
                code = VxDataSetAccessor.GetFieldStringValue(choices.Rows[_index], "Code", "");
                this.cachedChoiceCode.Add(_index, code);
            }
            return code;
        }



        /// <summary>
        /// Finds a stored choice by code; the code is trimmed and single quotes are doubled so it
        /// fits inside the quoted Select expression. Returns null when nothing matches.
        /// </summary>
        public DataRow GetChoice(string _code)
        {
            this.AssertChoices();
            DataRow[] dataRows = choices.Select("Code = '" + _code.Trim().Replace("'", "''") + "'");
            if (dataRows.Any() == false) { return null; }
            return dataRows[0];
        }


        /// <summary>
        /// Returns the IntLevel column of a choice, but only for the question aliased INT (any
        /// case) whose choices table has that column; every other case gives 0.
        /// </summary>
        public int GetChoiceIntLevel(string _code)
        {
            if (!Alias.Equals("INT", StringComparison.InvariantCultureIgnoreCase)) { return 0; }
            this.AssertChoices();
            if (!choices.Columns.Contains("IntLevel")) { return 0; }
            DataRow dr = GetChoice(_code);
            if (dr == null) { return 0; }
            return (int)dr["IntLevel"];
        }

        /// <summary>
        /// Looks the code up by index first, so an out-of-range index looks up the empty code.
        /// </summary>
        public string GetChoiceLabel(int _index, string _language)
        {
            return GetChoiceLabel(GetChoiceCode(_index), _language);
        }

        /// <summary>
        /// Looks for the label in the asked language, then in the questionnaire's primary language,
        /// and returns an empty string if neither exists.
        /// </summary>
        public string GetChoiceLabel(string _choiceCode, string _language)
        {
            AssertChoicesLabels();
            DataRow dr = choicesLabels.Rows.Find(new object[] { _choiceCode, _language });
            if (dr == null)
                dr = choicesLabels.Rows.Find(new object[] { _choiceCode, QuestionnaireManager.GetQuestionnaire(questionnaireId).PrimaryLanguage });

            if (dr == null)
                return "";
            else
                return VxDataSetAccessor.GetFieldStringValue(dr, "label", "");
        }

        /// <summary>
        /// Returns the helper's pending choices for this question in one language.
        /// </summary>
        public DataTable GetPendingChoices(string language)
        {
            return dbQuestionTransac.GetPendingChoices(questionnaireId, this.Alias, language);
        }

        /// <summary>
        /// Prefers a pending label for the code and language, else the stored label with its
        /// language fallback.
        /// </summary>
        public string GetLastChoiceLabel( DataTable pendingChoices, string choiceCode, string language)
        {
            string choiceLabel = string.Empty;

            DataRow pendingChoice = null;
            if (pendingChoices != null && pendingChoices.Rows.Count > 0)
            {
                // Rows.Find needs the pending table to have a primary key made of code and
                // language, in that order.
                pendingChoice = pendingChoices.Rows.Find(new String[] { choiceCode, language });
            }


            if (pendingChoice != null)
            {
                choiceLabel = VxDataSetAccessor.GetFieldStringValue(pendingChoice, "label", "");
            }
            else
            {
                choiceLabel = this.GetChoiceLabel(choiceCode, language);
            }
            return choiceLabel;
        }

        /// <summary>
        /// Cached after the first read; a mask passed to the constructor is returned without a
        /// query.
        /// </summary>
        public string Mask
        {
            get
            {
                if (chachedMask != null) { return chachedMask; }
                AssertQuestionData();
                chachedMask = VxDataSetAccessor.GetFieldStringValue(questionData, "Mask", "");
                return chachedMask;
            }
        }

        /// <summary>
        /// Read from the question row on every access.
        /// </summary>
        public int MatrixNo
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldIntValue(questionData, "MatrixNo", 0);
            }
        }
        /// <summary>
        /// Width of the first matrix level, through the level-checked lookup.
        /// </summary>
        public int MatrixLength
        {
            get { return this.GetMatrixLength(1); }
        }
        /// <summary>
        /// Returns the matrix width of one level, cached per level. Level 1 reads column
        /// MatrixLength and higher levels add a suffix, so level 3 reads MatrixLengthL3. A missing
        /// column gives 0.
        /// </summary>
        public int GetMatrixLength(int _level)
        {
            AssertQuestionData();
            int ret = 0;
            lock (syncRoot)
            {
                // Levels start at 1; 0 or a negative level throws.
                if (_level <= 0)
                    throw new Exception("Level cannot be lesser than 1");

                // LevelCount counts level 1 plus each positive L2 to L4 width, so asking past it
                // throws.
                if (_level > this.LevelCount)
                    throw new Exception("Level cannot be greater than Level Count");

                if (this.cachedMatrixLenghtByLevel.ContainsKey(_level)) { return this.cachedMatrixLenghtByLevel[_level]; }

                string level = "";
                if (_level > 1)
                {
                    level = "L" + _level.ToString();
                }
                ret = GetFieldIntValueEx(questionData, "MatrixLength" + level, 0);
                this.cachedMatrixLenghtByLevel.Add(_level, ret);
            }
            return ret;
        }

        /// <summary>
        /// True only when the IsSlider column is true; a missing value reads as false.
        /// </summary>
        public bool IsSlider
        {
            get
            {
                AssertQuestionData();
                if (VxDataSetAccessor.GetFieldBoolValue(questionData, "IsSlider", false) == true)
                {
                    return true;
                }
                return false;
            }

        }

        /// <summary>
        /// Returns the default when the column is missing from the question table; when it exists,
        /// the value is read from the cached question row with 0 as its own default.
        /// </summary>
        private int GetFieldIntValueEx(DataRow _row, string _fieldName, int _defaultvalue)
        {
            if (this.questionData.Table.Columns.Contains(_fieldName))
            {
                return VxDataSetAccessor.GetFieldIntValue(questionData, _fieldName, 0);
            }
            return _defaultvalue;
        }

        /// <summary>
        /// One level plus one for each of MatrixLengthL2, L3 and L4 that is above 0; for example
        /// widths 4, 0 and 6 give 3. The levels are counted independently, so a gap does not stop
        /// the count.
        /// </summary>
        public int LevelCount
        {
            get
            {
                if (cachedLevelCount == 0)
                {
                    AssertQuestionData();
                    int ret = 1;
                    if (this.GetFieldIntValueEx(questionData, "MatrixLengthL2", 0) > 0)
                    {
                        ret++;
                    }
                    if (this.GetFieldIntValueEx(questionData, "MatrixLengthL3", 0) > 0)
                    {
                        ret++;
                    }
                    if (this.GetFieldIntValueEx(questionData, "MatrixLengthL4", 0) > 0)
                    {
                        ret++;
                    }
                    cachedLevelCount = ret;
                }
                return cachedLevelCount;
            }
        }

        /// <summary>
        /// Alias of the question whose codes this one shares. The stored value is a 1-based
        /// position, so position 4 asks the questionnaire for the alias at index 3.
        /// SerieFirstQuestion is used when SameCodesAsQuestion is 0, and an empty string is
        /// returned when both are 0.
        /// </summary>
        public string SameCodeAsQuestion
        {
            get
            {
                this.AssertQuestionData();
                int position = VxDataSetAccessor.GetFieldIntValue(questionData, "SameCodesAsQuestion", 0);
                if (position == 0)
                {
                    position = VxDataSetAccessor.GetFieldIntValue(questionData, "SerieFirstQuestion", 0);
                }

                if (position > 0)
                {
                    return QuestionnaireManager.GetQuestionnaire(this.questionnaireId).GetQuestionAlias(position - 1);
                }
                return "";
            }
        }
        /// <summary>
        /// Alias of the series head: the shared-code question if one is set, else this question's
        /// own alias when it is a key of the series map, else an empty string.
        /// </summary>
        public string SerieFirstQuestion
        {
            get
            {
                QuestionnaireManager.GetQuestionnaire(this.questionnaireId).AssertQuestionSerie();

                string position = SameCodeAsQuestion;
                if (position.Length > 0)
                {
                    return position;
                }
                else
                {
                    if (QuestionnaireManager.GetQuestionnaire(this.questionnaireId).QuestionSeries.ContainsKey(Alias))
                    {
                        return Alias;
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// True when the question shares codes with another or is itself a series head.
        /// </summary>
        public bool IsMemberQuestionSerie
        {
            get
            {
                QuestionnaireManager.GetQuestionnaire(this.questionnaireId).AssertQuestionSerie();
                return this.SameCodeAsQuestion.Length > 0 || QuestionnaireManager.GetQuestionnaire(questionnaireId).QuestionSeries.ContainsKey(Alias);
            }
        }

        /// <summary>
        /// Cached after the first read; a value passed to the constructor skips the query.
        /// </summary>
        public bool HasOpenEnds
        {
            get
            {
                if (cachedHasOpenend.HasValue) { return cachedHasOpenend.Value; }
                AssertQuestionData();
                cachedHasOpenend = VxDataSetAccessor.GetFieldBoolValue(questionData, "HasOpenEnd", false);
                return cachedHasOpenend.Value;
            }
        }

        /// <summary>
        /// Reads the questINT flag of the question row.
        /// </summary>
        public bool IsInterruptionQuestion
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldBoolValue(questionData, "questINT", false);
            }
        }

        /// <summary>
        /// True when the mask starts with "$R" or "$E", since IndexOf 0 means a prefix match.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                string mask = Mask;
                return mask.IndexOf("$R") == 0 || mask.IndexOf("$E") == 0;
            }
        }

        /// <summary>
        /// Integer form of the lower bound, read from the question row on every access, unlike the
        /// cached text form.
        /// </summary>
        public int MaskNumericLowerBound
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldIntValue(questionData, "LBoundary", 0, true);
            }
        }

        /// <summary>
        /// Integer form of the upper bound, read on every access.
        /// </summary>
        public int MaskNumericUpperBound
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldIntValue(questionData, "UBoundary", 0, true);
            }
        }
        /// <summary>
        /// This method will return the lower bound as text;
        /// if you want to get the int value of one bound, use MaskNumericXBound instead of MaskXBound
        /// </summary>
        public string MaskLowerBound
        {
            get
            {
                if (cachedLBoundary != null) { return cachedLBoundary; }
                AssertQuestionData();
                cachedLBoundary = VxDataSetAccessor.GetFieldStringValue(questionData, "LBoundary", "", true);
                return cachedLBoundary;
            }
        }
        /// <summary>
        /// This method will return the upper bound as text;
        /// if you want to get the int value of one bound, use MaskNumericXBound instead of MaskXBound
        /// </summary>
        public string MaskUpperBound
        {
            get
            {

                if (cachedUBoundary != null) { return cachedUBoundary; }
                AssertQuestionData();
                cachedUBoundary = VxDataSetAccessor.GetFieldStringValue(questionData, "UBoundary", "", true);
                return cachedUBoundary;
            }
        }

        /// <summary>
        /// Cached after the first read; 0 when the column is empty.
        /// </summary>
        public int CodeWidth
        {
            get
            {
                if (cachedCodeWidth.HasValue) { return cachedCodeWidth.Value; }
                AssertQuestionData();
                cachedCodeWidth = VxDataSetAccessor.GetFieldIntValue(questionData, "CodeWidth", 0);
                return cachedCodeWidth.Value;
            }
        }
        /// <summary>
        /// Cached after the first read; 0 when the column is empty.
        /// </summary>
        public int MaxAnswers
        {
            get
            {
                if (cachedMaxAnswer.HasValue) { return cachedMaxAnswer.Value; }
                AssertQuestionData();
                cachedMaxAnswer = VxDataSetAccessor.GetFieldIntValue(questionData, "MaxAnswers", 0);
                return cachedMaxAnswer.Value;
            }
        }
        public int QuestionnaireDBId
        {
            get
            {
                return questionnaireId;
            }
        }
        /// <summary>
        /// Read on every access; 0 when the column is empty.
        /// </summary>
        public int MinAnswers
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldIntValue(questionData, "MinAnswers", 0);
            }
        }
        /// <summary>
        /// indicate if the question is inactive or not
        /// </summary>
        public bool Active
        {
            // Inverts the Inactive column, so an empty value counts as active.
            get
            {
                AssertQuestionData();
                return !VxDataSetAccessor.GetFieldBoolValue(questionData, "Inactive", false);
            }
        }
        public bool IsCompletionQuestion
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldBoolValue(questionData, "questCompletion", false);
            }
        }
        public string Condition
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldStringValue(questionData, "Condition", string.Empty);
            }
        }
        /// <summary>
        /// Condition falls back to an empty string, so an empty column gives false.
        /// </summary>
        public bool HasCondition
        {
            get
            {
                return Condition != null && Condition.Length > 0;
            }
        }
        /// <summary>
        /// Plain flag set by callers; nothing in this class reads or writes it.
        /// </summary>
        public bool AppliedSkip { get; set; }
        public string SkipTo
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldStringValue(questionData, "SkipTo", String.Empty);
            }
        }
        /// <summary>
        /// True when SkipTo holds a "+" anywhere in its text.
        /// </summary>
        public bool IsSkipToNext
        {
            get
            {
                return !String.IsNullOrEmpty(this.SkipTo) && this.SkipTo.Contains("+");
            }
        }
        /// <summary>
        /// Same test as IsSkipToNext, applied to ElseTo.
        /// </summary>
        public bool IsElseToNext
        {
            get
            {
                return !String.IsNullOrEmpty(this.ElseTo) && this.ElseTo.Contains("+");
            }
        }



        /// <summary>
        /// Any of the three action kinds; a "$SENDEMAIL" mask also starts with "$S", so it meets
        /// IsSelection as well.
        /// </summary>
        public bool IsAction
        {
            get
            {
                return IsSetVariableValue || IsSelection || IsSendEmail;
            }
        }
        /// <summary>
        /// True only when SkipTo is exactly "*".
        /// </summary>
        public bool IsSetVariableValue
        {
            get
            {
                return !String.IsNullOrEmpty(SkipTo) && SkipTo.Equals("*");
            }
        }
        public bool IsSelection
        {
            get
            {
                return Mask != null && Mask.StartsWith("$S");
            }
        }
        public bool IsSendEmail
        {
            get
            {
                return Mask != null && Mask.StartsWith("$SENDEMAIL");
            }
        }
        /// <summary>
        /// Compares the alias with "intro" ignoring case.
        /// </summary>
        public bool IsIntroductionQuestion
        {
            get
            {
                return Alias.Equals("intro", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public string ElseTo
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldStringValue(questionData, "ElseTo", String.Empty);
            }
        }

        public int Position
        {
            get
            {
                AssertQuestionData();
                return VxDataSetAccessor.GetFieldIntValue(questionData, "Position", 0);
            }
        }


        #region Title_Text

        /// <summary>
        /// In transactional mode a pending message wins; null from the helper means none is
        /// pending, and the stored text is read instead. An empty pending string is returned as is.
        /// </summary>
        public string GetMessage(string _language)
        {
            string ret = String.Empty;
            if (isTransactionalMode)
            {
                ret = dbQuestionTransac.GetMessage(_language);
                if (ret == null)
                {
                    ret = VxDataSetAccessor.GetFieldStringValue(GetQuestionLabels(_language), "message", "");
                }
            }
            else
            {
                ret = VxDataSetAccessor.GetFieldStringValue(GetQuestionLabels(_language), "message", "");
            }

            return ret;
        }

        /// <summary>
        /// Same pending-first lookup as GetMessage, for the longlabel column.
        /// </summary>
        public string GetLongLabel(string _language)
        {
            string ret = String.Empty;
            if (isTransactionalMode)
            {
                ret = dbQuestionTransac.GetLongLabel(_language);
                if (ret == null)
                {
                    ret = VxDataSetAccessor.GetFieldStringValue(GetQuestionLabels(_language), "longlabel", "");
                }
            }
            else
            {
                ret = VxDataSetAccessor.GetFieldStringValue(GetQuestionLabels(_language), "longlabel", "");
            }

            return ret;

        }

        /// <summary>
        /// Same pending-first lookup as GetMessage, for the shortlabel column.
        /// </summary>
        public string GetShortLabel(string _language)
        {
            string ret = String.Empty;
            if (isTransactionalMode)
            {
                ret = dbQuestionTransac.GetShortLabel(_language);
                if (ret == null)
                {
                    ret = VxDataSetAccessor.GetFieldStringValue(GetQuestionLabels(_language), "shortlabel", "");
                }
            }
            else
            {
                ret = VxDataSetAccessor.GetFieldStringValue(GetQuestionLabels(_language), "shortlabel", "");
            }

            return ret;
        }

        #endregion


        /// <summary>
        /// Splits the answer on spaces, dropping empty pieces, and returns false at the first piece
        /// ValidateCode rejects; an empty or all-blank answer is accepted. For example "01 03"
        /// checks "01" and then "03".
        /// </summary>
        public bool Validate(string _value)
        {
            string[] separators = { " " };
            string[] values = _value.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (values.Length > 0)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    string code = values[i];
                    if (ValidateCode(code) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the choices table only if it has already been loaded by another call; this method
        /// does not load it.
        /// </summary>
        private bool ValidateCode(string _value)
        {
            if (choices != null && choices.Rows.Count > 0)
            {
                // With choices and a mask, a value is accepted when it passes the mask or is a
                // stored code.
                if (Mask.Length > 0)
                {
                    QuestionInputMask mask = new QuestionInputMask(Mask);
                    if (mask.ValidateInput(_value) != InputValidationResult.success)
                    {

                        if (IsChoiceCodeExist(_value) == false)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    // With choices and no mask, only stored codes are accepted.
                    if (IsChoiceCodeExist(_value) == false)
                    {
                        return false;
                    }
                    return true;
                }

            }

            // Without loaded choices, the mask decides; with no mask every value is accepted.
            if (Mask.Length > 0)
            {
                QuestionInputMask mask = new QuestionInputMask(Mask);
                if (mask.ValidateInput(_value) != InputValidationResult.success)
                {
                    return false;
                }
                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Checks a list of answers as a whole and returns the first failure kind found.
        /// </summary>
        private InputValidationResult ValidateInput(System.Collections.ArrayList inputs)
        {
            QuestionInputMask mask = new QuestionInputMask(Mask);

            // && binds tighter than ||, so success here needs MinAnswers 0 and either no inputs
            // with a mask of maximum length 0, or no mask text and no choices.
            if ((MinAnswers == 0) && ((inputs.Count == 0) && (mask.MaxLength == 0) || ((mask.Mask.Length == 0) && (choices.Rows.Count == 0))))
            {
                return InputValidationResult.success;
            }
            else
            {
                // Count limits come before any per-value check.
                if (inputs.Count < MinAnswers)
                    return InputValidationResult.missinginput;

                if (inputs.Count > MaxAnswers)
                    return InputValidationResult.maximuminputreached;

                // Stops at the first input that is not a stored code and returns that input's
                // result, so later inputs are not examined.
                for (int i = 0; i < inputs.Count; i++)
                {
                    string input = (string)inputs[i];
                    if (IsChoiceCodeExist(input) == false)
                    {
                        // With choices present and a DefaultMask, a non-code answer is rejected
                        // outright; otherwise the mask judges it.
                        if ((choices.Rows.Count > 0) && (mask is DefaultMask))
                            return InputValidationResult.invalidchoice;
                        else
                            return mask.ValidateInput(input);
                    }
                }
            }

            return InputValidationResult.success;
        }

        /// <summary>
        /// Setting this switches the edit methods, ChoiceCount and the label getters between
        /// pending-aware and stored-only behavior.
        /// </summary>
        public bool IsTransactionalMode
        {
            get
            {
                return this.isTransactionalMode;
            }
            set
            {
                isTransactionalMode = value;
            }
        }

        /// <summary>
        /// Multiple when the first matrix level has a width or more than one answer is allowed.
        /// </summary>
        public bool IsMultiple
        {
            get
            {
                if (MatrixLength > 0) { return true; }
                if (MaxAnswers > 1) { return true; }
                return false;
            }
        }



        /// <summary>
        /// Compares prefixes on the upper-cased mask, so "$l..." matches "$L"; an empty mask gives
        /// false.
        /// </summary>
        public bool CanSkipCodeValidation()
        {
            string value = Mask.ToUpper();
            return (value.StartsWith("$L") || value.StartsWith("$P") || value.StartsWith("$EMAIL") || value.StartsWith("$T")
                    || value.StartsWith("$SQL") || value.StartsWith("$S"));

        }
    }
}
