/*
 * Gives read access to one questionnaire's definition in the system database (questions, screens,
 * languages, interruption codes, procedures and rotations) and to responses held in a project
 * database. Open or OpenFromProject binds a directory-server questionnaire. Accessors then call an
 * Assert method, which checks that binding and loads the matching DataTable on first use. The
 * loaded tables and the question and screen objects stay cached in fields guarded by one lock
 * object until Reset or Close clears them. Questions are found by alias, or by index, which
 * follows the position order of the loaded question list.
 */
using System;
using System.Data;
using System.Linq;
using Torrira.Common.DataAccessLayer;
using Torrira.Business;
using System.Collections;
using System.Collections.Generic;
using DirectoryServer;


namespace Torrira.Data
{
       /// <summary>
       /// This class exposes information on the questionnaire.
       /// The questionnaire is opened using the DBFactory.OpenQuestionnaire method.
       /// This class is not intended to be instantiated directly.
       /// </summary>
       [Serializable]
       public class DBQuestionnaire : BaseBusinessClass
       {
              #region Fields
              /// <summary>
              /// Replaced with a new instance each time AddNewScreenText runs in transactional
              /// mode.
              /// </summary>
              private DBScreenTransac dbScreenTransac;
              /// <summary>
              /// The bound questionnaire; null means the object is not opened, which makes every
              /// Assert method, and so Name, ID and the lazy loaders, throw
              /// InvalidOperationException.
              /// </summary>
              private DirectoryServer.IVxQuestionnaire dirsrvQuestionnaire;
              /// <summary>
              /// Question rows ordered by position and keyed on Alias, so a row index is the
              /// question's position order; null means the list has not been loaded yet.
              /// </summary>
              private DataTable questionAliases;
              private DataTable languages;
              private DataTable interruptionCodes;
              private DataTable procedures;
              private DataTable rotations;
              private string primaryLanguage;
              /// <summary>
              /// Maps a SameCodeAsQuestion value to an ArrayList of the aliases that carry it;
              /// built by AssertQuestionSerie and set back to null by Reset.
              /// </summary>
              private Hashtable questionSeries;
              private DBQuestionnaireTransac dbQuestionnaireTransac;
              /// <summary>
              /// Serialises lazy loading and the question and screen caches, so two threads neither
              /// load the same table twice nor both Add the same key, which Dictionary.Add rejects
              /// with an exception.
              /// </summary>
              private readonly object syncRoot = new object();
              /// <summary>
              /// Cache of DBQuestion objects by alias, so repeated lookups return the same instance
              /// until Reset clears it.
              /// </summary>
              private readonly Dictionary<string, DBQuestion> questions = new Dictionary<string, DBQuestion>();
              /// <summary>
              /// -1 marks the count as not loaded; 0 is a valid loaded count, so the check in
              /// AssertScreenCount is "less than zero" rather than "zero".
              /// </summary>
              private int screenCount = -1;
              #endregion Fields

              #region Constructor & Destructor

              /// <summary>
              /// Instances start unbound; Open or OpenFromProject has to succeed before the data
              /// members can be read.
              /// </summary>
              internal DBQuestionnaire()
              {
              }
              /// <summary>
              /// When the object is collected, drops the references it holds, empties the question,
              /// screen and series caches and disposes the loaded DataTables.
              /// </summary>
              ~DBQuestionnaire()
              {
                     if (this.dbScreenTransac != null)
                     {
                            this.dbScreenTransac = null;
                     }
                     if (this.dirsrvQuestionnaire != null)
                     {
                            this.dirsrvQuestionnaire = null;
                     }
                     if (this.questions != null)
                     {
                            this.questions.Clear();
                     }

                     if (screens != null)
                     {
                            screens.Clear();
                     }

                     if (this.questionAliases != null)
                     {
                            this.questionAliases.Dispose();
                     }

                     if (this.languages != null)
                     {
                            this.languages.Dispose();
                     }

                     if (this.interruptionCodes != null)
                     {
                            this.interruptionCodes.Dispose();
                     }

                     if (this.procedures != null)
                     {
                            this.procedures.Dispose();
                     }

                     if (this.rotations != null)
                     {
                            this.rotations.Dispose();
                     }

                     this.questionAliases = null;
                     this.languages = null;
                     this.interruptionCodes = null;
                     this.procedures = null;
                     this.rotations = null;

                     // clear the hashtable
                     if (null != questionSeries)
                            questionSeries.Clear();

                     questionSeries = null;

                     // clear the transaction object
                     if (null != this.dbQuestionnaireTransac)
                            this.dbQuestionnaireTransac = null;

              }
              #endregion Constructor & Destructor

              #region Properties
              /// <summary>
              /// Reading this property builds the series table on first access, which in turn loads
              /// the question list.
              /// </summary>
              public System.Collections.Hashtable QuestionSeries
              {
                     get
                     {
                            this.AssertQuestionSerie();
                            return questionSeries;
                     }
              }

              // If true, the questionnaire is in transactional mode, and therefore
              // impacts the screens immediately after each operation
              // Otherwise, save() needs to be called.
              // NOTE: this turns on/off the DBScreenTransac at the DBQuestionnaireScreen and
              // DBQuestion level as well
              private bool isTransactionalMode;
              public bool IsTransactionalMode
              {
                     get
                     {
                            return this.isTransactionalMode;
                     }
                     set
                     {
                            this.isTransactionalMode = value;
                     }
              }

              /// <summary>
              /// Questionnaire name
              /// </summary>
              public string Name
              {
                     get
                     {
                            this.AssertQuestionnaireIsOpened();
                            return this.dirsrvQuestionnaire.Name;
                     }
              }
              /// <summary>
              /// ID of the questionnaire
              /// </summary>
              public uint ID
              {
                     get
                     {
                            this.AssertQuestionnaireIsOpened();
                            return this.dirsrvQuestionnaire.ID;
                     }
              }


              /// <summary>
              /// Questionnaire in the Directory Server.
              /// </summary>
              public DirectoryServer.IVxQuestionnaire DirSrvQuestionnaire
              {
                     get
                     {
                            return this.dirsrvQuestionnaire;
                     }
              }
              /// <summary>
              /// Number of questions
              /// </summary>
              public int QuestionCount
              {
                     // Counts the rows of the question list, loading it from the database on first
                     // access.
                     get
                     {
                            this.AssertQuestionList();
                            return this.questionAliases.Rows.Count;
                     }
              }

              /// <summary>
              /// Loaded once and kept until Reset sets it back to null.
              /// </summary>
              public string PrimaryLanguage
              {
                     get
                     {
                            this.AssertPrimaryLanguage();
                            return primaryLanguage;
                     }
              }
              /// <summary>
              /// A new error-messages object is created from the questionnaire ID on every read;
              /// nothing is cached.
              /// </summary>
              public DBQuestionnaireErrorMessages ErrorMessages
              {
                     get
                     {
                            return new DBQuestionnaireErrorMessages((int)this.dirsrvQuestionnaire.ID);
                     }
              }
              /// <summary>
              /// Builds a new list on each read, but the DBQuestion elements come from the cache,
              /// so two reads share the same question instances in position order.
              /// </summary>
              public List<DBQuestion> QuestionList
              {
                     get
                     {
                            List<DBQuestion> questions = new List<DBQuestion>();
                            this.AssertQuestionList();

                            for (int i = 0; i < this.QuestionCount; i++)
                                   questions.Add(GetQuestion(GetQuestionAlias(i)));

                            return questions;
                     }
              }

              /// <summary>
              /// Number of QuestionnaireScreen rows for this questionnaire, loaded once on first
              /// read.
              /// </summary>
              private int ScreenCount
              {
                     get
                     {
                            this.AssertScreenCount();
                            return this.screenCount;
                     }
              }

              /// <summary>
              /// Each read wraps every cached procedure row in a new DBQuestionnaireProcedure; the
              /// rows themselves are loaded only once.
              /// </summary>
              public List<DBQuestionnaireProcedure> Procedures
              {
                     get
                     {
                            List<DBQuestionnaireProcedure> procedures = new List<DBQuestionnaireProcedure>();

                            this.AssertProcedureList();

                            foreach (DataRow row in this.procedures.Rows)
                                   procedures.Add(new DBQuestionnaireProcedure(row));

                            return procedures;
                     }
              }

              /// <summary>
              /// Each read wraps every cached rotation row in a new DBQuestionnaireRotation; the
              /// rows themselves are loaded only once.
              /// </summary>
              public List<DBQuestionnaireRotation> Rotations
              {
                     get
                     {
                            List<DBQuestionnaireRotation> rotations = new List<DBQuestionnaireRotation>();

                            this.AssertRotationList();

                            foreach (DataRow row in this.rotations.Rows)
                                   rotations.Add(new DBQuestionnaireRotation(row));

                            return rotations;
                     }
              }
              #endregion Properties

              #region Assert Methods
              // assert instantiation of the question serie
              internal void AssertQuestionSerie()
              {
                     // The series are derived from the questions, so the question list must be
                     // loaded first.
                     this.AssertQuestionList();
                     // The series table is built once and keeps its contents until Reset clears
                     // it.
                     if (questionSeries == null)
                     {
                            // Example: if Q2 and Q3 both have SameCodeAsQuestion "Q1", the table
                            // ends with "Q1" mapped to an ArrayList of "Q2" then "Q3", in position
                            // order.
                            questionSeries = new Hashtable();
                            for (int i = 0; i < this.QuestionCount; i++)
                            {
                                   string writeCode = this.GetQuestionByIndex(i).SameCodeAsQuestion;
                                   // Questions with an empty SameCodeAsQuestion belong to no
                                   // series and are skipped.
                                   if (writeCode.Length > 0)
                                   {
                                          if (!questionSeries.ContainsKey(writeCode))
                                          {
                                                 ArrayList list = new ArrayList();
                                                 list.Add(GetQuestionByIndex(i).Alias);
                                                 questionSeries.Add(writeCode, list);
                                          }
                                          else
                                          {
                                                 ((ArrayList)(questionSeries[writeCode])).Add(GetQuestionByIndex(i).Alias);
                                          }
                                   }
                            }
                     }
              }

              // abstract database access - question list

              private void AssertQuestionList()
              {
                     // The opened check and the null test run inside the lock, so only one thread
                     // performs the load and others see the finished table.
                     lock (syncRoot)
                     {
                            this.AssertQuestionnaireIsOpened();
                            if (this.questionAliases == null)
                                   this.LoadQuestionList();
                     }
              }

              // abstract database access - screen count

              private void AssertScreenCount()
              {
                     lock (syncRoot)
                     {
                            this.AssertQuestionnaireIsOpened();
                            // A loaded count of zero stays at zero and is not queried again.
                            if (this.screenCount < 0)
                                   this.LoadScreenCount();
                     }
              }

              // abstract the loading of the languages
              private void AssertLanguages()
              {
                     lock (syncRoot)
                     {
                            this.AssertQuestionnaireIsOpened();
                            if (this.languages == null)
                                   this.LoadLanguages();
                     }
              }

              private void AssertPrimaryLanguage()
              {
                     lock (syncRoot)
                     {
                            this.AssertQuestionnaireIsOpened();
                            if (this.primaryLanguage == null)
                                   this.LoadPrimaryLanguage();
                     }
              }

              // abstract the loading of the procedures
              private void AssertProcedureList()
              {
                     lock (syncRoot)
                     {
                            this.AssertQuestionnaireIsOpened();
                            if (this.procedures == null)
                                   this.LoadProcedures();
                     }
              }

              // abstract the loading of the rotations
              private void AssertRotationList()
              {
                     lock (syncRoot)
                     {
                            this.AssertQuestionnaireIsOpened();
                            if (this.rotations == null)
                                   this.LoadRotations();
                     }
              }

              private void AssertInterruptionCodes()
              {
                     lock (syncRoot)
                     {
                            this.AssertQuestionnaireIsOpened();
                            if (this.interruptionCodes == null)
                                   this.LoadInterruptionCodes();
                     }
              }

              // A questionnaire is used once opened (Open/OpenFromProject); its tables are then
              // loaded lazily by the other Assert methods. Unopened, there is no ID to load from.
              private void AssertQuestionnaireIsOpened()
              {
                     // Called first by every lazy-loading Assert method and by Name and ID.
                     if (this.dirsrvQuestionnaire == null)
                            throw new InvalidOperationException("The questionnaire is not opened.");
              }
              #endregion Assert Methods

              #region load methods
              // load the question list from db
              private void LoadQuestionList()
              {
                     // The questionnaire ID is concatenated into the query text. ORDER BY position
                     // makes row index i the i-th question of the questionnaire.
                     VxDbClient dbClient = CreateSystemDbClient();

                     this.questionAliases = dbClient.ExecuteQuery("select Alias, ChoiceCount, Mask, HasOpenEnd,CodeWidth,LBoundary,UBoundary,MaxAnswers, MatrixNo, MatrixLength "
                            + "from Question "
                            + "where questionnaire="
                            + this.dirsrvQuestionnaire.ID
                            + " order by position"
                            ).Tables[0];
                     // The Alias key lets rows be found by alias. Setting a primary key on a
                     // column that holds duplicate values throws, so duplicate aliases in the
                     // result would stop the load here.
                     this.questionAliases.PrimaryKey = new DataColumn[] { this.questionAliases.Columns["Alias"] };
              }

              private void LoadScreenCount()
              {
                     VxDbClient dbClient = CreateSystemDbClient();
                     // Example: a questionnaire with 12 screen rows gives screenCount 12, and
                     // GetScreenList then builds screens for indexes 0 to 11.
                     this.screenCount = Convert.ToInt32(dbClient.RetrieveScalar("select count(*) from QuestionnaireScreen where questionnaire=" + this.dirsrvQuestionnaire.ID));
              }

              // load  the language codes from the questionnaire text
              // if multiple languages, order them as specified
              // otherwise there will only be the common language '01' in it
              private void LoadLanguages()
              {
                     VxDbClient dbClient = CreateSystemDbClient();
                     string query = "";
                     // An empty code is mapped to '01'. Rows are distinct on code, text and
                     // position, and the final order is by the language label text.
                     query += "select distinct LangCode = case QC.code when null then '01' when '' then '01' else QC.code end, ";
                     query += "cast(LC.Text as nvarchar(4000)) as text,qc.position as LangId ";
                     query += "from questioncode QC,LabelContent LC ";
                     query += "where LC.Questionnaire = " + this.dirsrvQuestionnaire.ID + " ";
                     query += "and QC.alias='LANG' ";
                     query += "and QC.Questionnaire = LC.Questionnaire ";
                     query += "and QC.Label = LC.Id ";
                     query += "and LC.Language = QC.code ";
                     query += "order by cast(LC.Text as nvarchar(4000))";
                     // The result has three columns, LangCode, text and LangId, which is the shape
                     // the fallback rows below fill in.
                     this.languages = dbClient.ExecuteQuery(query).Tables[0];
                     // if the language list is empty, add one common language of code 01
                     // with common text #language1#, #language2#
                     if (this.languages.Rows.Count == 0)
                     {
                            // Fallback rows used when the questionnaire defines no LANG codes;
                            // they give each language a placeholder label and a LangId equal to
                            // its number.
                            this.languages.Rows.Add("01", "##Global_Language1##", 1);
                            this.languages.Rows.Add("02", "##Global_Language2##", 2);
                     }
                     // Keying on LangCode is what lets GetLanguageIndex call Rows.Find with a
                     // code.
                     this.languages.PrimaryKey = new DataColumn[] { this.languages.Columns["LangCode"] };
              }

              // load the primary language code associated with the questionnaire
              private void LoadPrimaryLanguage()
              {
                     VxDbClient dbClient = CreateSystemDbClient();

                     // The primary language is the LANG code at position 1, and an empty or
                     // missing code is treated as '01'.
                     string query = "declare @code varchar(80) select @code=code from questioncode where questionnaire= " + this.dirsrvQuestionnaire.ID +
                        "and alias='LANG' and position=1 if @code is null or @code='' select '01' as codeelse select @code as code";
                     DataSet ds = dbClient.ExecuteQuery(query);

                     // An empty result set also falls back to '01', so primaryLanguage is never
                     // left null once this method returns.
                     if (ds.Tables[0].Rows.Count == 0)
                     {
                            this.primaryLanguage = "01";
                     }
                     else
                     {
                            this.primaryLanguage = ds.Tables[0].Rows[0][0].ToString();
                     }
              }

              // load the procedures
              private void LoadProcedures()
              {
                     VxDbClient dbClient = CreateSystemDbClient();

                     // Every column is loaded. The ProcedureId key set below allows procedure rows
                     // to be found by their identifier.
                     this.procedures = dbClient.ExecuteQuery("Select * from QuestionnaireProcedure where questionnaire=" + this.dirsrvQuestionnaire.ID).Tables[0];
                     // Procedures need a primary key
                     this.procedures.PrimaryKey = new DataColumn[] { this.procedures.Columns["ProcedureId"] };
              }

              // load the rotations
              private void LoadRotations()
              {
                     VxDbClient dbClient = CreateSystemDbClient();

                     // Every column is loaded; no primary key is set on this table.
                     this.rotations = dbClient.ExecuteQuery("Select * from QuestionnaireRotation where questionnaire=" + this.dirsrvQuestionnaire.ID).Tables[0];
              }

              private void LoadInterruptionCodes()
              {
                     VxDbClient dbClient = CreateSystemDbClient();


                     // Returns one row per INT code, taking the greatest label text for that code
                     // and adding CODETEXT as code, two spaces, text. For example, code 3 with
                     // text "Busy" gives CODETEXT "3  Busy".
                     string query = "select code,text, (Code + '  ' + Text) AS CODETEXT from " +

                            "(SELECT DISTINCT cast(QuestionCode.Code as nvarchar) AS CODE, Max(cast(LabelContent.Text as nvarchar(4000))) AS TEXT " +
                            "  FROM QuestionCode " +
                            " LEFT OUTER JOIN LabelContent " +
                            "ON QuestionCode.Questionnaire = LabelContent.Questionnaire " +
                            "AND QuestionCode.Label = LabelContent.Id " +
                            " WHERE QuestionCode.Questionnaire=" + this.dirsrvQuestionnaire.ID +
                            " AND (QuestionCode.Alias = 'INT') " +
                        // the INT codes are loaded in the question language, not the message log language
                            " AND (LabelContent.Language in (dbo.GetFirstLanguageCode(" + this.dirsrvQuestionnaire.ID + ")))"
                            + " group by QuestionCode.Code "
                            + " ) codes ";
                     DataSet ds = dbClient.ExecuteQuery(query);
                     // Constraint checking on the DataSet is switched off before the Code key is
                     // set on its table.
                     ds.EnforceConstraints = false;
                     this.interruptionCodes = ds.Tables[0];
                     // Keyed on Code so a code's row can be found directly; callers receive only
                     // copies through GetInterruptionCodes.
                     this.interruptionCodes.PrimaryKey = new DataColumn[] { this.interruptionCodes.Columns["Code"] };
              }
              #endregion load methods

              #region load
              bool Load(DirectoryServer.IVxQuestionnaire _quest)
              {
                     // Closing first drops the previous binding and every cached table, so nothing
                     // loaded for an earlier questionnaire survives a reload, even if the new
                     // questionnaire is null.
                     this.Close();

                     // With a null questionnaire the object stays closed and the caller gets
                     // false.
                     if (_quest == null)
                            return false;

                     this.dirsrvQuestionnaire = _quest;
                     // The transaction object is created per binding with the questionnaire ID as
                     // an int.
                     this.dbQuestionnaireTransac = new DBQuestionnaireTransac((int)this.dirsrvQuestionnaire.ID);
                     return true;
              }

              bool Load(uint _questionnaireId)
              {
                     // Asks the working directory server for the questionnaire; a null result
                     // makes the overload below return false.
                     IVxQuestionnaire questionnaire = BaseBusinessClass.GetWorkingDirectoryServer().GetQuestionnaire(_questionnaireId);
                     return this.Load(questionnaire);
              }

              internal bool Open(uint _questionnaireId)
              {
                     return this.Load(_questionnaireId);
              }

              internal bool OpenFromProject(uint _projectId)
              {
                     // Closing first means a missing project still leaves the object unbound, not
                     // bound to an older questionnaire.
                     this.Close();
                     IVxProject project = BaseBusinessClass.GetWorkingDirectoryServer().GetProject(_projectId);
                     // The short-circuit skips loading when the project is not found, returning
                     // false.
                     return (project != null) && this.Load(project.Questionnaire());
              }

              #endregion load

              #region Reset & Close
              // resets everything
              public void Reset()
              {
                     // Holding the lock keeps a lazy load from running halfway through the
                     // clearing.
                     lock (syncRoot)
                     {
                            // Reset clears only the cached data. The directory-server
                            // questionnaire is kept, so the next access reloads everything from
                            // the database for the same ID.
                            this.questionAliases = null;
                            this.procedures = null;
                            this.rotations = null;
                            this.questionSeries = null;
                            this.languages = null;
                            primaryLanguage = null;
                            this.interruptionCodes = null;
                            this.screenCount = -1;
                            // Dropping the cached screen and question objects forces new ones to
                            // be created from the reloaded data.
                            this.screens.Clear();
                            this.questions.Clear();
                     }
              }
              // closes this questionnaire object by clearing the location and reseting the tables
              private void Close()
              {
                     // Clearing the binding before Reset means further data access throws until
                     // Open or OpenFromProject succeeds again.
                     this.dirsrvQuestionnaire = null;
                     this.Reset();
              }
              #endregion Reset & Close

              #region Get
              public DataSet GetResponses(int _projectId, string _respondentId, string _questionId)
              {
                     // this method should not call assert on peristant object
                     // because in case of transactional 
                     DataSet ds = CreateProjectDbClient(_projectId).ExecuteQuery("SELECT * FROM Response WHERE RpsRespondent = @RespondentId AND RpsQuestion = @QuestionId AND RpsType = 0  ORDER BY  RpsMatrix, RpsMention ",
                            new VxParameter[] { new VxParameter("@RespondentId", _respondentId ?? string.Empty), new VxParameter("@QuestionId", _questionId ?? string.Empty) });
                     // The three-column key (question, matrix, mention) lets callers use Rows.Find
                     // on the returned table. Null respondent or question IDs are sent as empty
                     // strings, and only rows with RpsType 0 are returned.
                     DataColumn[] pk = new DataColumn[3];
                     pk[0] = ds.Tables[0].Columns["RpsQuestion"];
                     pk[1] = ds.Tables[0].Columns["RpsMatrix"];
                     pk[2] = ds.Tables[0].Columns["RpsMention"];
                     ds.Tables[0].PrimaryKey = pk;
                     return ds;
              }

              public DataSet GetResponses(int _projectId, string _respondentId, string _questionId, string _matrixId)
              {
                     // this method should not call assert on peristant object
                     // because in case of transactional 
                     DataSet ds = CreateProjectDbClient(_projectId).ExecuteQuery("SELECT * FROM Response WHERE RpsRespondent = @RespondentId AND RpsQuestion = @QuestionId AND RpsMatrix= @MatrixId AND RpsType = 0  ORDER BY  RpsMatrix, RpsMention ",
                            new VxParameter[] { new VxParameter("@RespondentId", _respondentId ?? string.Empty), new VxParameter("@QuestionId", _questionId ?? string.Empty), new VxParameter("@MatrixId", _matrixId ?? string.Empty) });
                     // Same key as the other overload; this query also filters on one matrix. A
                     // null matrix ID is sent as an empty string.
                     DataColumn[] pk = new DataColumn[3];
                     pk[0] = ds.Tables[0].Columns["RpsQuestion"];
                     pk[1] = ds.Tables[0].Columns["RpsMatrix"];
                     pk[2] = ds.Tables[0].Columns["RpsMention"];
                     ds.Tables[0].PrimaryKey = pk;
                     return ds;
              }

              // get the question alias using the index (order of the question in the questionnaire)
              public string GetQuestionAlias(int _index)
              {
                     // Reads the cached list without loading it, so the question list has to be
                     // loaded already; GetQuestionByIndex and QuestionList make sure of that
                     // first. An index outside 0 to QuestionCount - 1 throws from the Rows
                     // indexer.
                     return (string)this.questionAliases.Rows[_index]["Alias"];
              }
              #endregion Get


              // get a question using the index (order of the question in the questionnaire)
              public DBQuestion GetQuestionByIndex(int _index)
              {
                     // Loads the list first so the index lookup in GetQuestionAlias has rows to
                     // read.
                     this.AssertQuestionList();
                     return this.GetQuestion(this.GetQuestionAlias(_index));
              }
              // get a question given its name
              public DBQuestion GetQuestionByAlias(string _alias)
              {
                     // Returns null when no question has this alias.
                     return this.GetQuestion(_alias);
              }
              public List<DBQuestion> GetCompletionQuestions()
              {
                     List<DBQuestion> questions = new List<DBQuestion>();
                     this.AssertQuestionList();
                     // Every row of the question list is checked, in position order.
                     foreach (DBQuestion question in this.QuestionList)
                     {
                            // GetQuestion returns null for a row whose alias is empty, so nulls
                            // are skipped before IsCompletionQuestion is read.
                            if (question != null && question.IsCompletionQuestion)
                                   questions.Add(question);
                     }

                     return questions;
              }

              // get a language index, given its code
              public int GetLanguageIndex(string _languageCode)
              {
                     this.AssertLanguages();
                     // Find works because LoadLanguages keyed the table on LangCode.
                     DataRow row = languages.Rows.Find(_languageCode);
                     // An unknown code gives 0; known codes give the LangId read from the row,
                     // which is 1 or more for the fallback languages.
                     if (row == null) return 0;
                     return VxDataSetAccessor.GetFieldIntValue(row, "LangId", 1);
              }

              public DataTable GetLanguageCodes()
              {
                     // A copy is returned so callers can change it without touching the cached
                     // table.
                     this.AssertLanguages(); return this.languages.Copy();
              }

              public DataTable GetInterruptionCodes()
              {
                     this.AssertInterruptionCodes();
                     // Returns a copy, so changes made by a caller never reach the cached table
                     // that later calls read.
                     return this.interruptionCodes.Copy();
              }

              /// <summary>
              /// Cache of screen objects by zero-based index, filled by GetScreen and emptied by
              /// Reset.
              /// </summary>
              private readonly Dictionary<int, DBQuestionnaireScreen> screens = new Dictionary<int, DBQuestionnaireScreen>();

              // get a screen object given the index pointing to it
              private DBQuestionnaireScreen GetScreen(int _screenIndex)
              {
                     lock (syncRoot)
                     {
                            this.AssertScreenCount();
                            // A screen index is created only once; later calls return the same
                            // object.
                            if (this.screens.ContainsKey(_screenIndex))
                                   return this.screens[_screenIndex];

                            // need to create
                            DBQuestionnaireScreen screen = new DBQuestionnaireScreen((int)this.dirsrvQuestionnaire.ID, _screenIndex + 1);
                            // The cache key is the zero-based index, while the screen object gets
                            // index + 1, so index 0 is built as screen 1.
                            this.screens.Add(_screenIndex, screen);
                            return screen;

                     }
              }

              // get a Question Object given its name
              // returns null if the question does not exists
              private DBQuestion GetQuestion(string _alias)
              {
                     lock (syncRoot)
                     {
                            this.AssertQuestionList();


                            // A cache hit skips every row scan below.
                            if (this.questions.ContainsKey(_alias)) return this.questions[_alias];

                            // Each field is read by its own scan of the rows for the alias; when
                            // no row matches, FirstOrDefault yields null or zero, and the null
                            // check below returns before any object is built.
                            string alias = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<string>("Alias")).FirstOrDefault();

                            int choiceCount = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<int>("ChoiceCount")).FirstOrDefault();

                            string mask = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<string>("Mask")).FirstOrDefault();

                            bool hasOpenEnd = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<bool>("hasOpenEnd")).FirstOrDefault();

                            int codeWidth = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<int>("CodeWidth")).FirstOrDefault();

                            int maxAnswers = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<int>("MaxAnswers")).FirstOrDefault();

                            string lBoundary = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<string>("LBoundary")).FirstOrDefault();

                            string uBoundary = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<string>("UBoundary")).FirstOrDefault();

                            int matrixNo = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<int>("MatrixNo")).FirstOrDefault();

                            int matrixLength = this.questionAliases.AsEnumerable().Where(rows => rows.Field<string>("Alias") == _alias).Select(rows => rows.Field<int>("MatrixLength")).FirstOrDefault();

                            // A missing alias returns null and adds nothing to the cache, so the
                            // next call for it scans again.
                            if (string.IsNullOrEmpty(alias))
                                   return null;
                            // create the object
                            DBQuestion question = new DBQuestion((int)this.dirsrvQuestionnaire.ID, _alias, choiceCount, mask, hasOpenEnd, codeWidth, uBoundary, lBoundary, maxAnswers, matrixNo, matrixLength);
                            // put it in the hashtable of questions loaded
                            this.questions.Add(_alias, question);
                            return question;
                     }
              }
              #region CreateQuestion
              public List<DBQuestionnaireScreen> GetScreenList()
              {
                     // The count is read once, and screens are fetched for indexes 0 to count - 1
                     // through the screen cache.
                     int screencount = this.ScreenCount;
                     List<DBQuestionnaireScreen> list = new List<DBQuestionnaireScreen>();
                     for (int i = 0; i < screencount; i++)
                            list.Add(this.GetScreen(i));
                     return list;
              }
              #endregion

              #region Add Methods
              public void AddNewScreenText(string _languageId, int _questionnaireId, int _screenId, string _ScreenText, int _userId)
              {
                     // When not in transactional mode the call does nothing, and the text is not
                     // stored anywhere.
                     if (this.isTransactionalMode)
                     {
                            // A new transaction object is built for the given questionnaire and
                            // screen IDs on every call, replacing the previous one held in the
                            // field.
                            dbScreenTransac = new DBScreenTransac(_questionnaireId, _screenId);
                            dbScreenTransac.AddNewScreenText(_languageId, _questionnaireId, _screenId, _ScreenText, _userId);
                     }
              }
              #endregion
       }
}
