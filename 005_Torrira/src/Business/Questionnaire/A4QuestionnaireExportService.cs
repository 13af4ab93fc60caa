/*
 * Turns one stored questionnaire into a flat five-column DataTable (Item, Name, Text, Type,
 * Setting Value), where the Item key (BLOCK, QUESTION, SETTING, ANSWER, ROW, COLUMN and so on)
 * says what each row describes and later SETTING rows attach to the item row above them. Export
 * walks the questions in order, opens roster, procedure or plain blocks, writes each question or
 * whole grid screen, and buffers some rows in side tables so they land at the right point. Every
 * block, question and page break is recorded with its row index in insertBlocksAndQuestions, and
 * after the walk these positions drive rotation blocks, block splitting, renumbering and
 * randomization rows. ExportTranslations reuses the same screen walk to build a per-language text
 * table instead. Features that cannot be carried over are collected in a conversion report and
 * read through ExtractReport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Torrira.Business.Acuity;
using Torrira.Business.Acuity.DTO;
using Torrira.Data;
using Torrira.Resources.ResourceManager;

namespace Torrira.Business.Questionnaire
{
    public class A4QuestionnaireExportService
    {
        /// <summary>
        /// Holds the questions, masks, rotations and screen features that could not be converted;
        /// Export replaces it on each run and ExtractReport turns it into text.
        /// </summary>
        private QuestionnaireExtractResult conversionReport;
        /// <summary>
        /// The output table of Export. Row indexes in it are the LineNumber values stored in
        /// insertBlocksAndQuestions, so every append must also advance currentExportLine.
        /// </summary>
        private DataTable dataTable;
        /// <summary>
        /// Buffers grid row settings (open ends, skip logic, UseChoiceTexts) that must be written
        /// only after the ROW row they belong to; AddTempRows copies them into dataTable and clears
        /// the buffer.
        /// </summary>
        private DataTable tempTable;
        /// <summary>
        /// Receives action rows produced while a non-section screen is being written, so they are
        /// appended after the whole screen rather than in the middle of its rows;
        /// AddQuestionActions flushes it.
        /// </summary>
        private DataTable questionActions;
        /// <summary>
        /// Collects questionnaire-level rows (header, shortcuts, completion and quit settings,
        /// languages, question randomizations); they are appended to the end of dataTable by
        /// AddQuestionnaireSettingsRows.
        /// </summary>
        private DataTable questionnaireSettingsTable;

        private Torrira.Resources.ResourceManager.ResourceManager resourceManager;
        /// <summary>
        /// The questionnaire's primary language, used for every text written by Export;
        /// userLanguage is only used to translate the block label.
        /// </summary>
        private string language;
        private string userLanguage;
        /// <summary>
        /// Lower-cased language codes of the questionnaire other than the primary one. It is a
        /// deferred LINQ query over the language table, so it is evaluated again on each
        /// enumeration, and it keeps its earlier value when the questionnaire returns no language
        /// rows.
        /// </summary>
        private IEnumerable<string> languages;

        private Torrira.Data.DBQuestionnaire questionnaire;
        private List<Torrira.Data.DBQuestionnaireScreen> screens;
        /// <summary>
        /// Copied to a list so the Applied flag of each rotation can be set as rotations are
        /// consumed; a rotation marked applied is never used again by later steps.
        /// </summary>
        private List<Torrira.Data.DBQuestionnaireRotation> rotations;

        /// <summary>
        /// The target type name of the question or screen being written. ExtractQuestionType sets
        /// it and ExportQuestionSettings, ApplyScreenSettings, ExportChoices and the grid methods
        /// read it, so it must be set before they run.
        /// </summary>
        private string currentQuestionType;

        /// <summary>
        /// MatrixNo of the roster block currently open; procedureEndQuestion is the position of the
        /// last question of the open procedure. While either is set no plain block is opened.
        /// </summary>
        private int? rosterBlock;
        private int? procedureEndQuestion;

        /// <summary>
        /// Number of rows added to dataTable so far, which is also the index the next appended row
        /// will get.
        /// </summary>
        private int currentExportLine;
        /// <summary>
        /// Counter of plain blocks and inserted blocks; it is the block id stored in each
        /// InsertLocation and, plus one, the number used for the next default block name.
        /// </summary>
        private int currentBlockNameCopyNumber;
        /// <summary>
        /// One-based row offsets inside the current grid screen that a rotation does not cover and
        /// that must be written as Fixed; filled by ExportRandomizationFromRotation and read by
        /// ExportGridRows.
        /// </summary>
        private List<int> currentFixedRows;

        /// <summary>
        /// Maps block names, question aliases and "PAGEBREAK" plus line number to where each was
        /// written. Dictionary.Add throws on a repeated key, so names and aliases must be unique
        /// within one export.
        /// </summary>
        private Dictionary<string, InsertLocation> insertBlocksAndQuestions;
        /// <summary>
        /// Aliases outside the selected subset. Their QUESTION rows are still written so block and
        /// page structure stay in place, but no settings follow, and CleanupIgnoredQuestions
        /// deletes those rows at the end.
        /// </summary>
        private List<string> ignoredQuestions;
        /// <summary>
        /// True when only some questions are exported; page-break rows are then not added between
        /// questions.
        /// </summary>
        private bool exportSubset;

        /// <summary>
        /// Kind of entry recorded in an InsertLocation. InitialBlock, Roster, Procedure and
        /// Rotation are block kinds, and a PageBreak entry can later be turned into a block in
        /// place.
        /// </summary>
        private enum Source
        {
            InitialBlock,
            Roster,
            Procedure,
            Rotation,
            Question,
            PageBreak,
            Randomization
        }

        /// <summary>
        /// Numeric screen type codes as stored on DBQuestionnaireScreen.Type. Text, Template5 and
        /// Grid screens are written one question at a time; the other types are written as one grid
        /// or special question from the screen's first question.
        /// </summary>
        private static class ScreenTypes
        {
            public const int Text = 0;
            public const int HybridOpenParallel = 1;
            public const int ChoiceParallelOpenEnds = 2;
            public const int ChoiceParallel = 3;
            public const int Template5 = 5;
            public const int Grid = 8;
            public const int ChoiceStacked = 9;
            public const int ChoiceVariableChoicesStacked = 10;
            public const int RunningTotal = 12;
            public const int HybridOpenListBox = 13;
            public const int HybridOpenListBoxOrientation = 14;
            public const int Section = 15;
            public const int DragDropRanking = 16;
            public const int CardSort = 17;
        }

        /// <summary>
        /// Position record for one block, question or page break: its row index in dataTable, the
        /// block id it belonged to when written, and its kind. InsertRandomizationCount counts
        /// RANDOMIZATION rows already inserted under a block so later ones go below them.
        /// </summary>
        class InsertLocation
        {
            public InsertLocation(string name, int blockId, int lineNumber, Source source)
            {
                Name = name;
                BlockId = blockId;
                LineNumber = lineNumber;
                Source = source;
            }

            public string Name { get; set; }
            public int BlockId { get; set; }
            public int LineNumber { get; set; }
            public Source Source { get; set; }
            public int InsertRandomizationCount { get; set; }
        }

        /// <summary>
        /// A randomization already produced, with the names of its first and last item. Its index
        /// in the list, plus one, is the value used when another rotation is synchronized with it.
        /// </summary>
        class InsertRotationItem
        {
            public InsertRotationItem(string startName, string endName, int rotationId)
            {
                StartName = startName;
                EndName = endName;
                RotationId = rotationId;
            }

            public string StartName { get; set; }
            public string EndName { get; set; }
            public int RotationId { get; set; }
        }

        /// <summary>
        /// Column positions in the five-column rows, used when existing rows are rewritten by
        /// index.
        /// </summary>
        public const int INDEX_ITEM = 0;
        public const int INDEX_NAME = 1;
        public const int INDEX_TEXT = 2;
        public const int INDEX_TYPE = 3;
        public const int INDEX_VALUE = 4;
        /// <summary>
        /// Texts longer than this many characters are split by ExportRowContentForItem into the
        /// item row plus MORE rows.
        /// </summary>
        public const int MAX_CELL_CONTENT = 32000;
        /// <summary>
        /// An initial block holding more questions than this is split at a page break by
        /// SplitBlocks.
        /// </summary>
        public const int MAX_QUESTIONS_PER_BLOCK = 200;
        public const string KEY_QUESTIONNAIRE = "QUESTIONNAIRE";
        public const string KEY_BLOCK = "BLOCK";
        public const string KEY_QUESTION = "QUESTION";
        public const string KEY_PAGEBREAK = "PAGEBREAK";
        public const string KEY_ANSWER = "ANSWER";
        public const string KEY_ANSWER_PARENT = "ANSWER_PARENT";
        public const string KEY_AREA = "AREA";
        public const string KEY_CARD = "CARD";
        public const string KEY_DROPDOWN = "DROPDOWN";
        public const string KEY_LOOKUP_COLUMN = "LOOKUP_COLUMN";
        public const string KEY_SETTING = "SETTING";
        public const string KEY_ROW = "ROW";
        public const string KEY_COLUMN = "COLUMN";
        public const string KEY_VARIABLE = "VARIABLE";
        public const string KEY_VARIABLES = "VARIABLES";
        public const string KEY_RANDOMIZATION = "RANDOMIZATION";
        public const string KEY_ASKLOGIC = "ASKLOGIC";
        public const string KEY_SKIPLOGIC = "SKIPLOGIC";
        public const string KEY_CONDITION = "CONDITION";
        public const string KEY_EXECUTIONCONDITION = "EXECUTIONCONDITION";
        public const string KEY_PRELOADACTION = "PRELOADACTION";
        public const string KEY_PROGRESSBARENDQUESTION = "PROGRESSBARENDQUESTION";
        public const string KEY_PROGRESSBARSTARTQUESTION = "PROGRESSBARSTARTQUESTION";
        public const string KEY_POSTANSWERACTION = "POSTANSWERACTION";
        public const string KEY_COMPLETION_QUESTION = "COMPLETION_QUESTION";
        public const string KEY_QUIT_BUTTON_ACTION = "QUIT_BUTTON_ACTION";
        public const string KEY_QUIT_BUTTON_BRANCH_TO_QUESTION = "QUIT_BUTTON_BRANCH_TO_QUESTION";
        public const string KEY_LANGUAGE = "LANGUAGE";
        public const string KEY_PROPERTY = "PROPERTY";
        public const string KEY_SHORTCUT = "SHORTCUT";
        public const string KEY_SELECTION = "SELECTION";
        public const string KEY_PANEL_DATA = "PANELDATA";
        public const string KEY_SELECTION_VARIABLE = "SELECTIONVARIABLE";
        public const string KEY_OPENEND_DISPLAYIF = "OPENENDDISPLAYIF";
        public const string KEY_MORE = "MORE";
        public const string KEY_CHOICE = "CHOICE";

        public const string KEY_SETTING_RESUMECOMPLETEDQUESTION = "RESUME_COMPLETED_QUESTION";
        public const string KEY_SETTING_RESUMENOTCOMPLETEDQUESTION = "RESUME_NOT_COMPLETED_QUESTION";
        /// <summary>
        /// Marks the end of an image reference inside a choice label when choices are shown as
        /// images.
        /// </summary>
        public const string CC_CARD_IMAGE_END = ".voximg";
        /// <summary>
        /// True outside any screen or inside Text, Template5 and Grid screens; IsScreenProcess is
        /// its exact negation, and IsMultiQuestionScreen covers the screens whose questions share
        /// one page.
        /// </summary>
        private bool IsSingleQuestion { get => currentScreen == null || currentScreen.Type == ScreenTypes.Text || currentScreen.Type == ScreenTypes.Template5 || currentScreen.Type == ScreenTypes.Grid; }
        private bool IsScreenProcess { get => currentScreen != null && currentScreen.Type != ScreenTypes.Text && currentScreen.Type != ScreenTypes.Template5 && currentScreen.Type != ScreenTypes.Grid; }
        private bool IsMultiQuestionScreen { get => currentScreen != null && (currentScreen.Type == ScreenTypes.Template5 || currentScreen.Type == ScreenTypes.Grid || currentScreen.Type == ScreenTypes.Section); }
        /// <summary>
        /// Read again from the screen on every access and null when no grid screen is being
        /// processed, so CurrentScreenProperties is null for single questions.
        /// </summary>
        private ScreenSettings ScreenSettings { get => IsScreenProcess ? currentScreen?.GetSettings(language, languages) : null; }
        private ScreenSettingProperties CurrentScreenProperties { get => IsScreenProcess ? ScreenSettings.Screens.FirstOrDefault() : null; }

        /// <summary>
        /// The screen whose question range is being walked; set at the screen's first question by
        /// CheckIsScreen and cleared by Export at its last question.
        /// </summary>
        private DBQuestionnaireScreen currentScreen = null;

        /// <summary>
        /// A page break is wanted outside screens, at the first question of any screen, and for
        /// every question of screens other than Template5, Grid and Section, so questions of those
        /// three screen types stay on one page.
        /// </summary>
        private bool PageBreakRequired(string currentQuestionName)
        {
            return currentScreen == null || currentScreen.FirstQuestion == currentQuestionName
                     || (currentScreen.Type != ScreenTypes.Template5 &&
                        currentScreen.Type != ScreenTypes.Grid &&
                        currentScreen.Type != ScreenTypes.Section);
        }

        public A4QuestionnaireExportService()
        {
            // The system directory server's primary SQL server backs the resource manager used to
            // translate the block label.
            Torrira.Common.Sql.ISqlServer sqlServer = Torrira.Service.DirectoryServerService.Instance.GetSystemDirectoryServer(uint.MaxValue).GetPrimarySqlServer().SqlServer;
            resourceManager = new Torrira.Resources.ResourceManager.ResourceManager(sqlServer);
        }

        private void Initialize(int questionnaireId, string userLanguage)
        {
            this.userLanguage = userLanguage;
            // The cache entry is cleared first so the questionnaire is loaded again rather than
            // taken from an earlier copy.
            QuestionnaireManager.ClearQuestionnaireCache(questionnaireId);
            questionnaire = QuestionnaireManager.GetQuestionnaire(questionnaireId);
            language = questionnaire.PrimaryLanguage;
            screens = questionnaire.GetScreenList() ?? new List<DBQuestionnaireScreen>();
            rotations = questionnaire.Rotations.ToList();
            insertBlocksAndQuestions = new Dictionary<string, InsertLocation>();
            ignoredQuestions = new List<string>();
            var langCodeTypeTable = questionnaire.GetLanguageCodes();
            // The primary language is filtered out case-insensitively, so languages lists only the
            // other translations.
            if (langCodeTypeTable is not null && langCodeTypeTable.Rows.Count > 0)
                languages = langCodeTypeTable.AsEnumerable()
                .Select(x => x.Field<string>("LangCode").ToLower())
                .Where(x => !x.Equals(language, StringComparison.CurrentCultureIgnoreCase));
        }

        public bool IncludedQuestionForExport(String question, string[] selectedQuestions)
        {
            // A null or empty selection means every question is included.
            return selectedQuestions == null || selectedQuestions.Length == 0 || selectedQuestions.Contains(question);
        }
        public DataTable Export(int surveyId, string userLanguage, string[] selectedQuestions)
        {
            // Initialize must run first because it loads the questionnaire, screens and rotations
            // that every later step reads.
            Initialize(surveyId, userLanguage);
            currentFixedRows = new List<int>();
            conversionReport = new QuestionnaireExtractResult();
            exportSubset = (selectedQuestions != null && selectedQuestions.Length > 0);

            dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("Item"),
                new DataColumn("Name"),
                new DataColumn("Text"),
                new DataColumn("Type"),
                new DataColumn("Setting Value")
            });
            // A plain block row is written before any question so each question has a block above
            // it; it gets row index 0 and block id 1, and GetBlockName gives it the label without
            // a number suffix.
            ExportBlockDataRow(GetBlockName(), Source.InitialBlock);

            questionActions = new DataTable();
            questionActions.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("Item"),
                new DataColumn("Name"),
                new DataColumn("Text"),
                new DataColumn("Type"),
                new DataColumn("Setting Value")
            });

            tempTable = new DataTable();
            tempTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("Item"),
                new DataColumn("Name"),
                new DataColumn("Text"),
                new DataColumn("Type"),
                new DataColumn("Setting Value")
            });

            questionnaireSettingsTable = new DataTable();
            questionnaireSettingsTable.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("Item"),
                new DataColumn("Name"),
                new DataColumn("Text"),
                new DataColumn("Type"),
                new DataColumn("Setting Value")
            });

            // The QUESTIONNAIRE header is always the first settings row;
            // AddQuestionnaireSettingsRows writes the table only when more rows follow it.
            questionnaireSettingsTable.Rows.Add(new object[] { KEY_QUESTIONNAIRE, string.Empty, string.Empty, string.Empty, string.Empty });

            // While a grid screen is open, IsSingleQuestion is false and its later questions are
            // skipped, because the whole screen was written from its first question; the screen is
            // only released when its last question is reached.
            foreach (var question in QuestionnaireManager.GetQuestionListByQuestionnaireId(surveyId).Cast<DBQuestion>())
            {
                if (IsSingleQuestion)
                {
                    // A new screen is looked up only when none is open, so a screen's range is not
                    // restarted by a question inside it.
                    if (currentScreen == null)
                        CheckIsScreen(question.Alias);

                    // Questions outside the selection still get their QUESTION row and block
                    // handling below, so block boundaries match a full export; only their
                    // settings, choices and actions are left out.
                    var includedForExport = IncludedQuestionForExport(question.Alias, selectedQuestions);
                    if (!includedForExport)
                    {
                        ignoredQuestions.Add(question.Alias);
                    }

                    // Section screens write all their questions through ApplyMultiScreenSettings,
                    // so no question row is written for the first question here.
                    if (currentScreen is null || currentScreen.Type != ScreenTypes.Section)
                    {
                        CheckCreateBlock(question);
                        ExtractQuestionType(question, currentScreen?.Type);
                        // For a grid screen this QUESTION row stands for the whole screen and
                        // takes the screen title, since CheckIsScreen may have opened the screen
                        // at this very question.
                        ExportRowContentForItem(KEY_QUESTION, question.Alias, GetQuestionTitle(question, language, CurrentScreenProperties, currentScreen?.Type), currentQuestionType, string.Empty);

                        // IsSingleQuestion is tested again because the screen opened at this
                        // question may be a grid; its settings then come from ApplyScreenSettings
                        // instead.
                        if (IsSingleQuestion && includedForExport)
                        {
                            ExportQuestionSettings(question);
                            ExportChoices(question, false);
                            ExportActions(question);
                            VerifyQuestionConversion(question);
                        }
                    }

                    if (IsScreenProcess && includedForExport)
                    {
                        if (currentScreen.Type == ScreenTypes.Section)
                            ApplyMultiScreenSettings(question);
                        else
                        {
                            // The screen's last question bounds the range of questions written as
                            // grid rows.
                            var last = questionnaire.GetQuestionByAlias(currentScreen.LastQuestion);
                            ApplyScreenSettings(question, last, currentScreen.Type);
                        }
                    }
                }
                // The screen is closed only on its own last question, so questions in between are
                // skipped by the outer test.
                if (currentScreen != null && currentScreen.LastQuestion.Equals(question.Alias))
                {
                    currentScreen = null;
                }
            }
            // Question rotations run first, while the stored line numbers still match the rows
            // they were recorded for.
            ApplyQuestionnaireRotations();
            // Questionnaire settings are appended at the end of the table; SplitBlocks then uses
            // currentExportLine + 1 as the end of the last block.
            AddQuestionnaireSettingsRows();
            // Splitting renames page breaks to blocks with provisional names, so the renumbering
            // step must come after it.
            SplitBlocks();
            EnsureBlocksInSequentialOrder();
            // Block randomizations need the final block rows, so they are inserted after splitting
            // and renumbering.
            ApplyBlockRotations();
            // Rows are deleted last because every earlier step addresses rows by index, and
            // deleting would move the rows after them.
            CleanupIgnoredQuestions();
            return dataTable;
        }
        /// <summary>
        /// Checks if a question is the start of a screen
        /// If yes, <see cref="currentScreen"/> is set to the <see cref="DBQuestionnaireScreen">screen</see> 
        /// </summary>
        /// <param name="questionName">the name of the question to check</param>
        private void CheckIsScreen(string questionName)
        {
            currentScreen = screens.FirstOrDefault(x => x.FirstQuestion.Equals(questionName, StringComparison.OrdinalIgnoreCase));
            currentScreen?.ResetSettings();
        }

        /// <summary>
        /// The screen title replaces the question's long label except for Text, ChoiceParallel and
        /// ChoiceVariableChoicesStacked screens, which keep the question label; a null text gives
        /// an empty string.
        /// </summary>
        private string GetQuestionTitle(DBQuestion question, String useLanguage, ScreenSettingProperties ssp = null, int? type = null)
        {
            if (ssp != null && type != null)
            {
                if (type == ScreenTypes.Text || type == ScreenTypes.ChoiceParallel || type == ScreenTypes.ChoiceVariableChoicesStacked)
                    ssp = null;
            }
            var text = ssp is not null ? ssp.Title : question.GetLongLabel(useLanguage);
            if (text is null)
                return string.Empty;
            return ConvertToHtml(text);
        }

        /// <summary>
        /// Decides whether this question opens a block, testing three exclusive cases in order:
        /// start of a roster, start of a procedure, or leaving a roster or procedure.
        /// </summary>
        private void CheckCreateBlock(DBQuestion question)
        {
            DBQuestionnaireProcedure procedure;
            if (question.MatrixNo > 0 && rosterBlock is null && question.LevelCount == 1)
            {
                // Id 0 makes GetBlockName omit the copy number, giving a name such as the label
                // plus "_Roster_3" for MatrixNo 3.
                string blockName = GetBlockName(id: 0, source: Source.Roster, sourceId: question.MatrixNo);
                ExportBlockDataRow(blockName, Source.Roster);
                // The roster block loops over its questions, at most MatrixLength times.
                ExportSetting("EnableLooping", true);
                ExportSetting("MaxLoopSize", question.MatrixLength);
                // Remembering the roster number keeps later questions of the same roster in this
                // block.
                rosterBlock = question.MatrixNo;
            }
            else if ((procedure = questionnaire.Procedures.FirstOrDefault(x => x.FirstQuestion == question.Alias)) != null)
            {
                // Roster and procedure blocks do not advance the block counter, so their entries
                // carry the id of the plain block before them.
                string blockName = GetBlockName(id: 0, source: Source.Procedure, sourceId: procedure.ProcedureId);
                ExportBlockDataRow(blockName, Source.Procedure);
                // The end is stored as a position so the exit test below can compare it with later
                // question positions.
                procedureEndQuestion = questionnaire.GetQuestionByAlias(procedure.LastQuestion).Position;
                // A shortcut row names the procedure block; Type says whether leaving it returns
                // to the calling question or moves on, and the value is the question's message.
                questionnaireSettingsTable.Rows.Add(new object[] {
                    KEY_SHORTCUT,
                    blockName,
                    string.Empty,
                    procedure.GoToCallingQuestion ? ShortcutExitToType.CallingQuestion.ToString() : ShortcutExitToType.NextQuestion.ToString(),
                    question.GetMessage(language)
                });
            }
            else if ((procedureEndQuestion != null && question.Position > procedureEndQuestion)
                     || (rosterBlock != null && rosterBlock != question.MatrixNo && question.LevelCount <= 1))
            {
                // Each open state is cleared only when its own exit condition holds; for example
                // with a procedure ending at position 20, the question at 21 clears
                // procedureEndQuestion.
                if (procedureEndQuestion != null && question.Position > procedureEndQuestion)
                    procedureEndQuestion = null;
                if (rosterBlock != null && rosterBlock != question.MatrixNo && question.LevelCount <= 1)
                    rosterBlock = null;

                // A new plain block is opened only when neither a roster nor a procedure is still
                // open, so leaving one while inside the other keeps the outer block.
                if (procedureEndQuestion == null && rosterBlock == null)
                {
                    string blockName = GetBlockName();
                    ExportBlockDataRow(blockName, Source.InitialBlock);
                }
            }
        }

        private string GetBlockName(int? id = null, Source? source = null, int? sourceId = null)
        {
            // Without an id the next copy number is used; for example after two plain blocks the
            // counter is 2 and the name gets suffix "_3".
            int blockCopyNbr = id ?? currentBlockNameCopyNumber + 1;
            // The name joins the translated block label, "_" plus the source kind when given, and
            // "_" plus the source id when given.
            string builtBlockName = string.Format("{0}{1}{2}", resourceManager.GetStringTranslated("##Labels_Block##", userLanguage), source != null ? "_" + source.ToString() : string.Empty, sourceId != null ? "_" + sourceId.Value.ToString() : string.Empty);

            // Copy numbers 0 and 1 give the bare name, so the first plain block and any name built
            // with id 0 have no number suffix.
            return blockCopyNbr <= 1 ? builtBlockName : string.Format("{0}_{1}", builtBlockName, blockCopyNbr);
        }

        /// <summary>
        /// Splits the blocks if more than <see cref="MAX_QUESTIONS_PER_BLOCK"/> were added inbetween pagebreaks
        /// The new blocks get inserted on the first pagebreak row after the middle question of a block
        /// </summary>
        private void SplitBlocks()
        {
            // Deferred query over the recorded entries, so it sees every question recorded up to
            // each evaluation.
            IEnumerable<InsertLocation> questions = insertBlocksAndQuestions.Values.Where(x => x.Source is Source.Question);

            bool anyBlocksSplit = false;
            do
            {
                // Block entries are queried again on each pass because a converted page break
                // becomes a new InitialBlock entry.
                IEnumerable<InsertLocation> blocks = insertBlocksAndQuestions.Values.Where(x => x.Source is Source.InitialBlock or Source.Procedure or Source.Roster or Source.Rotation);

                int blockCount = blocks.Count();
                InsertLocation lastItem = null;
                anyBlocksSplit = false;

                // The extra last iteration uses a null item so the final block is measured up to
                // the end of the table.
                for (int i = 0; i <= blockCount; i++)
                {
                    InsertLocation currentItem = i < blockCount ? blocks.ElementAt(i) : null;
                    if (lastItem is null)
                        lastItem = currentItem;
                    else if (lastItem is not null)
                    {
                        // The range runs from a plain block up to the next block of any kind, or
                        // to the end of the table.
                        var endLineNb = currentItem is not null ? currentItem.LineNumber : currentExportLine + 1;
                        var blockQuestions = questions.Where(x => lastItem.LineNumber < x.LineNumber && x.LineNumber < endLineNb);

                        // Only questions between the two line numbers are counted; settings and
                        // page breaks in between are not.
                        if (blockQuestions.Count() > MAX_QUESTIONS_PER_BLOCK)
                        {
                            // The search starts near the middle of the block; for 250 questions it
                            // skips 124, so the first page break after the 125th question is used.
                            blockQuestions = blockQuestions.Skip(blockQuestions.Count() / 2 - 1);
                            // Only a page break inside the same block can become the new block, so
                            // a block with no page break after its middle is left as it is.
                            var pageBreak = insertBlocksAndQuestions.Values.FirstOrDefault
                                (x => x.Source == Source.PageBreak && blockQuestions.First().LineNumber < x.LineNumber && x.LineNumber < endLineNb);

                            if (pageBreak is not null)
                            {
                                // The page break row is rewritten in place rather than a row
                                // inserted, so no stored line numbers move; the name is
                                // provisional and is replaced by EnsureBlocksInSequentialOrder.
                                string blockName = GetBlockName();
                                pageBreak.Name = blockName;
                                pageBreak.Source = Source.InitialBlock;
                                dataTable.Rows[pageBreak.LineNumber][INDEX_ITEM] = KEY_BLOCK;
                                dataTable.Rows[pageBreak.LineNumber][INDEX_NAME] = blockName;
                                anyBlocksSplit = true;
                                // After one split the block list is rebuilt and the scan restarts,
                                // so the second half can be split again if it still holds too many
                                // questions.
                                break;
                            }
                        }
                        lastItem = currentItem;
                    }
                    // A roster, procedure or rotation block ends the current range but never
                    // starts one, so only plain blocks are split.
                    if (currentItem is not null && currentItem.Source is not Source.InitialBlock)
                        lastItem = null;
                }
            } while (anyBlocksSplit);
        }

        /// <summary>
        /// Ensure block numbering is sequential
        /// Initial blocks numbering can become out of order if unused questions were removed
        /// </summary>
        private void EnsureBlocksInSequentialOrder()
        {
            // Only plain blocks are renumbered; roster, procedure and rotation block names keep
            // their source ids.
            IEnumerable<InsertLocation> blocks = insertBlocksAndQuestions.Values.Where(x => x.Source is Source.InitialBlock);
            if (blocks.Count() > 1)
            {
                int blockNb = 1;
                foreach (var block in blocks)
                {
                    // Numbering starts at 1, which gives the bare label, then "_2", "_3" and so on
                    // in the order the entries are enumerated.
                    string name = GetBlockName(blockNb++);
                    if (block.Name != name)
                    {
                        // Only the table row is renamed; the stored InsertLocation keeps its
                        // earlier name.
                        dataTable.Rows[block.LineNumber][INDEX_NAME] = name;
                    }
                }
            }
        }

        private void CleanupIgnoredQuestions()
        {
            // The rows are copied to an array first because deleting rows while enumerating the
            // table would change the collection being walked.
            foreach (var question in
                dataTable.AsEnumerable().Where(row => row.Field<string>(INDEX_ITEM) == KEY_QUESTION).ToArray())
            {
                // Names are compared ignoring case.
                if (ignoredQuestions.Contains(question.Field<string>(INDEX_NAME), StringComparer.OrdinalIgnoreCase))
                {
                    question.Delete();
                }
            }
        }

        /// <summary>
        /// A section screen holds several sub-screens, each with its own type and a comma-separated
        /// list of question aliases, and each sub-screen is written here in turn.
        /// </summary>
        private void ApplyMultiScreenSettings(DBQuestion question)
        {
            bool insertPageBreak = false;
            var first = 0;


            foreach (var ss in ScreenSettings.Screens)
            {
                if (!string.IsNullOrEmpty(ss.Questions))
                {
                    var questions = ss.Questions.Split(',');
                    
                    // The first sub-screen starts with the question that opened the section; later
                    // ones start from the first alias that exists in the questionnaire.
                    DBQuestion currentScreenQuestion = first++ == 0 ? question : null;
                    if (questions.Length > 0)
                    {
                        if (!insertPageBreak)
                        {
                            insertPageBreak = true;
                            // One page break is added before the section when the last recorded
                            // entry is a question; the first question's own page-break check then
                            // sees this break and adds no second one.
                            var latest = insertBlocksAndQuestions.Values.LastOrDefault();
                            if (latest is not null && latest.Source is Source.Question)
                                ExportPageBreakRow();
                        }

                        for (var i = 0; i < questions.Length; i++)
                        {
                            // Aliases that match no question are skipped.
                            if (currentScreenQuestion == null && (currentScreenQuestion = questionnaire.GetQuestionByAlias(questions[i])) == null)
                            {
                                continue;
                            }
                            ExtractQuestionType(currentScreenQuestion, ss.Type);
                            ExportRowContentForItem(KEY_QUESTION, currentScreenQuestion.Alias, GetQuestionTitle(currentScreenQuestion, language, ss.Type is ScreenTypes.Template5 or ScreenTypes.Grid ? null : ss, ss.Type), currentQuestionType, string.Empty);
                            // Text, Template5 and Grid sub-screens write each of their questions
                            // separately with full settings, choices and actions.
                            if (ss.Type is ScreenTypes.Text or ScreenTypes.Template5 or ScreenTypes.Grid)
                            {
                                ExportQuestionSettings(currentScreenQuestion);
                                ExportChoices(currentScreenQuestion, false);
                                ExportActions(currentScreenQuestion);
                                VerifyQuestionConversion(question, ss);
                            }
                            else
                            {
                                // Index is position minus one, so for a four-question list
                                // starting at position 10 this returns position 13, the list's
                                // last question.
                                var last = questionnaire.GetQuestionByIndex(currentScreenQuestion.Position + questions.Length - 2);
                                ApplyScreenSettings(currentScreenQuestion, last, ss.Type, ss);
                                //force loop end, the screen settings already iterates to last question
                                i = questions.Length;
                            }
                            currentScreenQuestion = null;
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Writes a grid or special screen under the QUESTION row already written for its first
        /// question, using the screen settings to pick rows, columns, cards or choices.
        /// </summary>
        private void ApplyScreenSettings(DBQuestion startQuestion, DBQuestion endQuestion, int currentScreenType, ScreenSettingProperties ssp = null)
        {
            ExportSetting("Active", startQuestion.Active.ToString());
            // Basic settings are skipped because Active is written just above and a grid has no
            // single answer length.
            ExportQuestionSettings(startQuestion, true);
            // Without explicit properties the first entry of the screen's settings is used.
            ssp ??= ScreenSettings.Screens.FirstOrDefault();
            // Fixed rows belong to one screen only; the grid methods below fill and read them.
            currentFixedRows.Clear();
            // The switch follows the type name set by ExtractQuestionType from the screen type;
            // other types write no grid content.
            switch (currentQuestionType)
            {
                case "HybridGrid":
                    ApplyHybridGridScreen(startQuestion, endQuestion, currentScreenType, ssp);
                    break;
                case "ChoiceGrid":
                    ApplyChoiceGridScreen(startQuestion, endQuestion, currentScreenType, ssp);
                    break;
                case "RunningTotal":
                    ApplyRunningTotalScreen(startQuestion, endQuestion, currentScreenType, ssp);
                    break;
                case "CardSort":
                    ApplyCartSortScreen(startQuestion, endQuestion, ssp);
                    break;
                case "DragDropRanking":
                    ExportChoices(startQuestion, Convert.ToBoolean(ssp.UseImages));
                    break;

            }
            // Actions buffered while the screen was written are appended after all its rows.
            AddQuestionActions();
        }

        private void ApplyHybridGridScreen(DBQuestion startQuestion, DBQuestion endQuestion, int currentScreenType, ScreenSettingProperties ssp)
        {
            // For the list-box hybrid types the list-box flag of the settings object is inverted
            // before any column type is chosen.
            if (currentScreenType is ScreenTypes.HybridOpenListBox or ScreenTypes.HybridOpenListBoxOrientation)
                ssp.DisplayChoicesAsListBox = !ssp.DisplayChoicesAsListBox;
            //Multi-columns grids
            ExportMultiColumnGridRandomization(startQuestion, endQuestion, ssp.QuestionsPerRow);

            // A label row is written for HybridOpenParallel screens or when the settings define a
            // section row.
            var hasLabelRow = currentScreenType == ScreenTypes.HybridOpenParallel || ssp.SectionRow is not null;

            //Grid rows settings
            if (hasLabelRow)
            {
                // The label row shows the first question's message, except for HybridOpenParallel,
                // which leaves it empty.
                var labelSource = currentScreenType != ScreenTypes.HybridOpenParallel ? ConvertToHtml(startQuestion.GetMessage(language)) : string.Empty;
                ExportDataRow(KEY_ROW, string.Empty, labelSource, RowType.Title, string.Empty);
                if (ssp.SectionRow != null && !string.IsNullOrEmpty(ssp.SectionRow.Color))
                    ExportSetting("Color", ssp.SectionRow.Color);
            }

            for (int i = 0; i != ssp.QuestionsPerRow; i++)
            {
                // Column i uses the question at position start + i, since GetQuestionByIndex takes
                // position minus one.
                var titleQuestion = questionnaire.GetQuestionByIndex(i + startQuestion.Position - 1);
                if (hasLabelRow)
                {
                    // HybridOpenListBoxOrientation labels columns with long labels; the other
                    // hybrid types use short labels.
                    var labelText = currentScreenType == ScreenTypes.HybridOpenListBoxOrientation ? titleQuestion.GetLongLabel(language) : titleQuestion.GetShortLabel(language);
                    ExportSetting($"Labels_{i + 1}", ConvertToHtml(labelText));
                }
                // Choice columns shown as radio buttons or check boxes get UseChoiceTexts; sliders
                // and list boxes do not.
                if (!titleQuestion.IsSlider && !ssp.DisplayChoicesAsListBox && titleQuestion.ChoiceCount > 0)
                {
                    tempTable.Rows.Add(new object[] { KEY_SETTING, "UseChoiceTexts", string.Empty, string.Empty, true });
                }
            }

            //row will be exported in next step to avoid hole in table
            AddTempRows(new object[] { KEY_ROW, string.Empty, string.Empty, RowType.Text, string.Empty });

            //Grid columns settings
            AddTempRows(new object[] { KEY_SETTING, "Fixed", string.Empty, string.Empty, true });

            // Rows and columns are written only when the end question exists and does not come
            // before the start.
            if (endQuestion != null && startQuestion.Position <= endQuestion.Position)
            {
                ExportGridRows(startQuestion, endQuestion, ssp, currentScreenType);
                ExportGridColumns(startQuestion, ssp, currentScreenType, false);
            }

        }

        //Row Types , Field title, Row type, Show N/A, Show others, row classes
        //Row types = Variable, Text, Other

        //columns type
        //CheckBox,DropDownList, NumericAnswer, RadioButton, Slider, TextAnswer

        private void ApplyChoiceGridScreen(DBQuestion startQuestion, DBQuestion endQuestion, int currentScreenType, ScreenSettingProperties ssp)
        {
            // Stacked choice screens are written with inverse rendering.
            if (currentScreenType is ScreenTypes.ChoiceStacked or ScreenTypes.ChoiceVariableChoicesStacked)
                ExportSetting("InverseRendering", true);

            if (ssp != null)
            {
                if (endQuestion != null && startQuestion.Position <= endQuestion.Position)
                {
                    // The rotation inside this range becomes the grid's row randomization.
                    ExportRandomizationFromRotation(startQuestion, endQuestion,
                        "RowRandomizationPattern", "RowRandomizationGroupCount", "RowRandomizationSyncQuestionId");

                    // The header row shows the screen title for ChoiceParallel and
                    // ChoiceVariableChoicesStacked screens, and is empty otherwise.
                    string titleSource = ((currentScreenType == ScreenTypes.ChoiceParallel || currentScreenType == ScreenTypes.ChoiceVariableChoicesStacked) && ssp.Title is not null) ? ConvertToHtml(ssp.Title) : string.Empty;

                    // The header row is fixed so row randomization does not move it.
                    ExportDataRow(KEY_ROW, string.Empty, titleSource, RowType.Text, string.Empty);
                    ExportSetting("Fixed", true);
                    ExportSetting("UseChoiceTexts", true);
                    ExportGridRows(startQuestion, endQuestion, ssp, currentScreenType);
                }
                // Columns are written even when the row range is empty; checkColumnsSettings adds
                // elimination and randomization for the choice columns.
                ExportGridColumns(startQuestion, ssp, currentScreenType, true);
            }
        }

        /// <summary>
        /// Writes a running total grid: optional total label, rotations, one row per question group
        /// and one column per question in a row.
        /// </summary>
        private void ApplyRunningTotalScreen(DBQuestion startQuestion, DBQuestion endQuestion, int currentScreenType, ScreenSettingProperties ssp)
        {
            if (ssp != null)
            {
                if (ssp.TotalLabel != null)
                    ExportSetting("TotalRowLabel", ConvertToHtml(ssp.TotalLabel));

                ExportMultiColumnGridRandomization(startQuestion, endQuestion, ssp.QuestionsPerRow);

                if (endQuestion != null && startQuestion.Position <= endQuestion.Position)
                {
                    ExportGridRows(startQuestion, endQuestion, ssp, currentScreenType);
                }

                ExportGridColumns(startQuestion, ssp, currentScreenType, false);
            }
        }

        private void ExportMultiColumnGridRandomization(DBQuestion startQuestion, DBQuestion endQuestion, int questionsPerRow)
        {
            if (endQuestion != null && startQuestion.Position <= endQuestion.Position)
            {
                //Column randomizations are used to control the randomization of the left columns
                ExportRandomizationFromRotation(startQuestion, endQuestion, "ColumnRandomizationPattern", "ColumnRandomizationGroupCount", "ColumnRandomizationSyncQuestionId", questionsPerRow);
                // Row randomizations are used to control the randomization of the top rows
                ExportRandomizationFromRotation(startQuestion, endQuestion, "RowRandomizationPattern", "RowRandomizationGroupCount", "RowRandomizationSyncQuestionId");
            }
        }

        private void ApplyCartSortScreen(DBQuestion startQuestion, DBQuestion endQuestion, ScreenSettingProperties ssp)
        {
            if (ssp != null)
            {
                var dimension = 0;
                // Width and height are written only when the stored text parses as an integer.
                if (!string.IsNullOrEmpty(ssp.CardWidth) && int.TryParse(ssp.CardWidth, out dimension))
                    ExportSetting("Width", dimension);
                if (!string.IsNullOrEmpty(ssp.CardHeight) && int.TryParse(ssp.CardHeight, out dimension))
                    ExportSetting("Height", dimension);
                // Both the minimum and the maximum are the number of cards. For example, cards at
                // positions 10 to 14 give 5.
                int count = endQuestion.Position - startQuestion.Position + 1;
                ExportSetting("MinRequiredAnswers", count);
                ExportSetting("MaxAllowedAnswers", count);
                ExportRandomizationFromRotation(startQuestion, endQuestion, "VariableRandomizationPattern", "VariableRandomizationGroupCount", "VariableRandomizationSyncQuestionId");
                ExportChoices(startQuestion, false);

                // Each question in the range becomes one card; positions are one-based while
                // GetQuestionByIndex takes position minus one.
                for (var i = startQuestion.Position; i <= endQuestion.Position; i++)
                {
                    DBQuestion loopQuestion = i == startQuestion.Position ? startQuestion : questionnaire.GetQuestionByIndex(i - 1);
                    // Card text, group and image are looked up by keys "TEXT_", "GROUP_" and
                    // "IMAGE_" followed by the alias, ignoring case.
                    var valuePair = ssp.CardValues.FirstOrDefault(x => x.Key.Equals("TEXT_" + loopQuestion.Alias, StringComparison.OrdinalIgnoreCase));
                    ExportDataRow(KEY_CARD, loopQuestion.Alias, ConvertToHtml(valuePair.Value), RowType.Text, string.Empty);
                    valuePair = ssp.CardValues.FirstOrDefault(x => x.Key.Equals("GROUP_" + loopQuestion.Alias, StringComparison.OrdinalIgnoreCase));
                    if (!string.IsNullOrEmpty(valuePair.Value))
                        ExportSetting("Group", valuePair.Value);
                    valuePair = ssp.CardValues.FirstOrDefault(x => x.Key.Equals("IMAGE_" + loopQuestion.Alias, StringComparison.OrdinalIgnoreCase));
                    if (!string.IsNullOrEmpty(valuePair.Value))
                        ExportSetting("ImageUrl", ConvertToHtml(valuePair.Value));

                    // A skip-to-next condition becomes card-level skip logic, and AppliedSkip
                    // stops ExportActions from writing the same condition again.
                    if (!string.IsNullOrEmpty(loopQuestion.Condition) && loopQuestion.IsSkipToNext)
                    {
                        ExportDataRow(KEY_SKIPLOGIC, string.Empty, string.Empty, SkipLogicSyntaxType.Advanced, loopQuestion.Condition);
                        loopQuestion.AppliedSkip = true;
                    }
                }
            }
        }

        /// <summary>
        /// Groups the screen's questions into grid rows of QuestionsPerRow answer fields, writing a
        /// ROW, its settings, any buffered rows and a VARIABLES row listing the aliases of that
        /// row.
        /// </summary>
        private void ExportGridRows(DBQuestion startQuestion, DBQuestion endQuestion, ScreenSettingProperties ssp, int currentScreenType)
        {
            var fieldCounter = 0;
            var title = string.Empty;
            var variables = new List<string>();

            for (var i = startQuestion.Position; i <= endQuestion.Position; i++)
            {
                var loopQuestion = i == startQuestion.Position ? startQuestion : questionnaire.GetQuestionByIndex(i - 1);

                // An open-end question before the last position is not an answer field; its
                // open-end settings are buffered and attached to the next row written.
                if (loopQuestion.HasOpenEnds && i < endQuestion.Position)
                {
                    tempTable.Rows.Add(new object[] { KEY_SETTING, "OpenEndType", string.Empty, string.Empty, OpenEndType.Below });
                    tempTable.Rows.Add(new object[] { KEY_SETTING, "OpenEndVariable", string.Empty, string.Empty, loopQuestion.Alias });
                    tempTable.Rows.Add(new object[] { KEY_SETTING, "OpenEndAnswerCode", string.Empty, string.Empty, 0 });
                }
                else
                {
                    // For example with three fields per row and questions A to F without open
                    // ends, rows close after C and after F with VARIABLES "A,B,C" and "D,E,F".
                    variables.Add(loopQuestion.Alias);

                    //exports columns row settings after first question of row exports
                    if (fieldCounter == 0)
                    {
                        // The row title comes from the first question of the row: short label for
                        // ChoiceParallel, ChoiceVariableChoicesStacked and
                        // HybridOpenListBoxOrientation, long label otherwise.
                        title = ConvertToHtml(currentScreenType == ScreenTypes.ChoiceParallel ||
                            currentScreenType == ScreenTypes.ChoiceVariableChoicesStacked ||
                            currentScreenType == ScreenTypes.HybridOpenListBoxOrientation ?
                            loopQuestion.GetShortLabel(language) :
                            loopQuestion.GetLongLabel(language));

                        // Skip logic of the row's first question is buffered so it follows the ROW
                        // row, and AppliedSkip stops it being written again as an action.
                        if (loopQuestion.HasCondition)
                        {
                            if ((loopQuestion.IsSkipToNext || loopQuestion.IsElseToNext))
                            {
                                tempTable.Rows.Add(new object[] { KEY_SKIPLOGIC, string.Empty, string.Empty, SkipLogicSyntaxType.Advanced, loopQuestion.Condition });
                                loopQuestion.AppliedSkip = true;
                            }
                        }
                    }

                    // A row closes when it is full, at the last question, or on every question for
                    // ChoiceGrid, where each question is its own row.
                    if (++fieldCounter == ssp.QuestionsPerRow || i == endQuestion.Position || currentQuestionType is "ChoiceGrid")
                    {
                        //export the row
                        ExportDataRow(KEY_ROW, string.Empty, title, RowType.Variable, string.Empty);
                        ExportSetting("AnswerRequired", (loopQuestion.MinAnswers > 0).ToString());

                        // The offset counts from 1 at the start question; an offset listed in
                        // currentFixedRows keeps that row out of the randomization.
                        if (currentFixedRows is not null && currentFixedRows.Contains(i - startQuestion.Position + 1))
                        {
                            ExportSetting("Fixed", true);
                        }

                        // When the question that closes a row has open ends, the open-end variable
                        // is its alias plus "_OE".
                        if (loopQuestion.HasOpenEnds)
                        {
                            tempTable.Rows.Add(new object[] { KEY_SETTING, "OpenEndType", string.Empty, string.Empty, OpenEndType.Below });
                            tempTable.Rows.Add(new object[] { KEY_SETTING, "OpenEndVariable", string.Empty, string.Empty, loopQuestion.Alias + "_OE" });
                            tempTable.Rows.Add(new object[] { KEY_SETTING, "OpenEndAnswerCode", string.Empty, string.Empty, 0 });
                        }

                        // Buffered settings are written after the row's own settings and before
                        // its VARIABLES row.
                        AddTempRows();

                        //row variables
                        ExportDataRow(KEY_VARIABLES, string.Join(",", variables), string.Empty, string.Empty, string.Empty);
                        variables.Clear();

                        fieldCounter = 0;
                    }
                }
                // Actions of every question in the screen are collected, including open-end
                // questions that form no row.
                ExtractActionFromScreenQuestion(loopQuestion, startQuestion.Position, ssp.QuestionsPerRow);
            }
            //random settings are exported first to simplify the logic of applying rotation of rows
            AddTempRows();

            // A fixed text row at the end repeats the header as a footer.
            if (ssp.ShowHeaderAsFooter)
            {
                ExportDataRow(KEY_ROW, string.Empty, string.Empty, RowType.Text, string.Empty);
                ExportSetting("Fixed", true);
                ExportSetting("UseChoiceTexts", true);
            }
        }

        /// <summary>
        /// Writes one COLUMN per answer field of a row; each column takes its type, limits and
        /// choices from the question at the matching offset in the first row.
        /// </summary>
        private void ExportGridColumns(DBQuestion question, ScreenSettingProperties ssp, int currentScreenType, bool checkColumnsSettings)
        {
            for (int i = 0; i < ssp.QuestionsPerRow; i++)
            {
                // With one field per row every column uses the start question; otherwise column i
                // uses position start + i.
                DBQuestion loopQuestion = ssp.QuestionsPerRow == 1 || i == 0 ? question : questionnaire.GetQuestionByIndex(question.Position - 1 + i);
                if (loopQuestion != null)
                {
                    // The column type follows GetColumnType, with the screen's list-box flag
                    // deciding between drop-down and radio button.
                    string columnType = GetColumnType(loopQuestion, ssp.DisplayChoicesAsListBox);
                    string title = currentScreenType == ScreenTypes.RunningTotal ? ConvertToHtml(loopQuestion.GetShortLabel(language)) : string.Empty;
                    ExportDataRow(KEY_COLUMN, string.Empty, title, columnType, string.Empty);
                    ExportSetting("AnswerRequired", (loopQuestion.MinAnswers > 0).ToString());
                    ExportSetting("Fixed", false);
                    ExportSetting("RepeatHeader", ssp.HeaderRepeatFrequency);
                    // The slider type depends on whether the start question has choices: discrete
                    // with choices, continuous without.
                    if (question.IsSlider)
                    {
                        ExportSetting("Type", question.ChoiceCount > 0 ? "Discrete" : "Continuous");
                    }

                    if (ssp.Columns is not null && ssp.Columns.Count >= i + 1)
                    {
                        // An exclusive check-box column disables the others; with four column
                        // settings and i = 1 the value is "0,2".
                        if (ssp.Columns[i].Exclusive && columnType == "CheckBox")
                            ExportSetting("DisableColumns", string.Join(",", Enumerable.Range(0, ssp.Columns.Count - 1).Where(x => x != i)));

                        if (ssp.Columns[i].Width > 0)
                            ExportSetting("Width", ssp.Columns[i].Width);

                        if (!string.IsNullOrEmpty(ssp.Columns[i].Color))
                        {
                            // A column color is written only when there is more than one column
                            // setting and more of them than choices; otherwise a color not ending
                            // in FFFFFF is reported as not converted.
                            if (ssp.Columns.Count > 1 && ssp.Columns.Count > loopQuestion.ChoiceCount)
                                ExportSetting("Color", ssp.Columns[i].Color);
                            else if (!ssp.Columns[i].Color.EndsWith("FFFFFF", StringComparison.OrdinalIgnoreCase))
                                conversionReport.ChoiceGridColumnColors.Add(question.Alias);
                        }
                    }

                    ExportMinMaxSettings(loopQuestion);

                    if (ssp.ValidationGroups is not null && ssp.ValidationGroups.Count >= i + 1)
                    {
                        // A named reference is written in square brackets; a literal bound is
                        // written only when greater than zero, and the reference takes precedence.
                        if (!string.IsNullOrEmpty(ssp.ValidationGroups[i].ValidTotalMinRef))
                            ExportSetting("MinValue", $"[{ssp.ValidationGroups[i].ValidTotalMinRef}]");
                        else if (ssp.ValidationGroups[i].ValidTotalMin > 0)
                            ExportSetting("MinValue", ssp.ValidationGroups[i].ValidTotalMin);

                        if (!string.IsNullOrEmpty(ssp.ValidationGroups[i].ValidTotalMaxRef))
                            ExportSetting("MaxValue", $"[{ssp.ValidationGroups[i].ValidTotalMaxRef}]");
                        else if (ssp.ValidationGroups[i].ValidTotalMax > 0)
                            ExportSetting("MaxValue", ssp.ValidationGroups[i].ValidTotalMax);

                        if (!string.IsNullOrEmpty(ssp.ValidationGroups[i].FieldDescriptor))
                            ExportSetting("RightLabel", ssp.ValidationGroups[i].FieldDescriptor);

                        // One error message is used for both the lower and upper bound.
                        if (!string.IsNullOrEmpty(ssp.ValidationGroups[i].ErrorMsg))
                        {
                            ExportSetting("LowerBoundNotFulfilledMessage", ssp.ValidationGroups[i].ErrorMsg);
                            ExportSetting("UpperBoundNotFulfilledMessage", ssp.ValidationGroups[i].ErrorMsg);
                        }
                    }

                    // Only choice grids carry column elimination and randomization, taken from the
                    // start question under column-prefixed setting names.
                    if (checkColumnsSettings)
                    {
                        if (question.EliminateChoicesUpTo > 0)
                            ExportExclusionList(question, "ColumnEliminationExcluded");
                        if (!string.IsNullOrEmpty(question.EliminateChoicesAccordingTo))
                            ExportEliminateIf(question, "ColumnEliminationIfVariablesAnswered", "ColumnEliminationIfVariablesNotAnswered");
                        ExportRandomization(question, "ColumnRandomizationPattern", "ColumnRandomizationSyncQuestionId");
                    }

                    // Choice grids and running totals skip this because their skip logic is
                    // written with the rows.
                    if (currentQuestionType != "ChoiceGrid" && currentQuestionType != "RunningTotal" && loopQuestion.HasCondition && loopQuestion.IsSkipToNext)
                    {
                        ExportDataRow(KEY_SKIPLOGIC, String.Empty, String.Empty, SkipLogicSyntaxType.Advanced, loopQuestion.Condition);
                        loopQuestion.AppliedSkip = true;
                    }

                    if (question.ChoiceCount > 0)
                    {
                        int? oeHeight = ssp.OpenEnd?.Height;
                        int? oeWidth = ssp.OpenEnd?.Width;
                        ExportChoices(loopQuestion, false, oeHeight, oeWidth);
                        // In a choice grid each choice is a column, so the index jumps past them;
                        // with five fields and four choices, i goes from 0 to 4 and the increment
                        // ends the loop.
                        if (currentQuestionType == "ChoiceGrid" && !ssp.DisplayChoicesAsListBox)
                        {
                            //skip choices columns
                            i += question.ChoiceCount;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the column control from the question: slider first, then numeric masks starting
        /// "$E" or "$R", then choices, and free text otherwise.
        /// </summary>
        private string GetColumnType(DBQuestion question, bool displayAsListBox)
        {
            string responseType = "TextAnswer";
            if (question.IsSlider)
            {
                responseType = "Slider";
            }
            else if (question.Mask.StartsWith("$E") || question.Mask.StartsWith("$R"))
            {
                responseType = "NumericAnswer";
            }
            else if (question.ChoiceCount > 0)
            {
                // More than one allowed answer gives check boxes; otherwise the list-box flag
                // picks drop-down or radio button.
                responseType = question.MaxAnswers > 1 ? "CheckBox" : displayAsListBox ? "DropDownList" : "RadioButton";
            }
            return responseType;
        }

        /// <summary>
        /// Tells whether the rotation of a multi-column grid lines up with its rows, and if so
        /// marks the matching rotation applied.
        /// </summary>
        private bool IsColumnRotation(DBQuestion startQuestion, DBQuestion endQuestion, int columnSize)
        {
            bool result = true;
            var loopPosition = startQuestion.Position + columnSize;
            var size = 0;
            List<int> rotationsToApply = new List<int>();


            // Scanning starts at the first question after the first row, start + columnSize, and
            // stops at the end position.
            while (result && loopPosition < endQuestion.Position)
            {
                DBQuestion loopQuestion = questionnaire.GetQuestionByIndex(loopPosition - 1);

                // A gap in the question list makes the check fail.
                if (loopQuestion is null)
                {
                    result = false;
                    break;
                }

                if (!loopQuestion.HasOpenEnds)
                {
                    // Only questions without open ends are counted; when the count reaches
                    // columnSize, that question must be the first of a rotation not yet applied.
                    if (++size == columnSize)
                    {
                        var rotation = rotations.FirstOrDefault(x => x.FirstQuestion == loopQuestion.Alias && !x.Applied);
                        result = rotation is not null;
                        if (result)
                            rotationsToApply.Add(rotation.RotationId);
                    }
                }
                loopPosition++;
            }

            // The scan must stop exactly at the end position; for example start 10, size 2 and end
            // 16 scans positions 12 to 15 and needs an unapplied rotation starting at 13.
            if (result && loopPosition != endQuestion.Position)
                result = false;

            // Rotations are marked applied only when the whole check passes, so a failed check
            // leaves them for other steps.
            if (result)
                foreach (int rotationId in rotationsToApply)
                    rotations.FirstOrDefault(x => x.RotationId == rotationId).Applied = true;

            return result;
        }


        /// <summary>
        /// Turns each unapplied rotation with block size above 1 into rotation blocks: its
        /// questions are cut into groups of BlockSize, each group gets its own block, and one
        /// RANDOMIZATION row over those blocks goes to the questionnaire settings.
        /// </summary>
        private void ApplyQuestionnaireRotations()
        {
            // Rotations are handled in order of rotation type.
            var orderedQuestionnaireRotations = rotations.Where(x => x.Applied ==false && x.BlockSize > 1).OrderBy(x => x.RotationType);
            foreach (DBQuestionnaireRotation rotation in orderedQuestionnaireRotations)
            {
                // Both ends must have been written; rotations over skipped or missing questions
                // stay unapplied and are reported later.
                if (insertBlocksAndQuestions.ContainsKey(rotation.FirstQuestion)
                    && insertBlocksAndQuestions.ContainsKey(rotation.LastQuestion))
                {
                    InsertLocation startLocation = insertBlocksAndQuestions[rotation.FirstQuestion];
                    InsertLocation endLocation = insertBlocksAndQuestions[rotation.LastQuestion];
                    InsertLocation currentBlockLocation = null;
                    // The start question's block id gives back the name of its plain block, such
                    // as the bare label for id 1.
                    string currentBlockName = GetBlockName(id: startLocation.BlockId);

                    if (insertBlocksAndQuestions.ContainsKey(currentBlockName))
                        currentBlockLocation = insertBlocksAndQuestions[currentBlockName];

                    // The rotation is applied only when both ends sit in the same block and that
                    // block is a plain block.
                    if (currentBlockLocation != null && startLocation.BlockId == endLocation.BlockId && currentBlockLocation.Source is Source.InitialBlock)
                    {
                        //get all questions
                        var questions = insertBlocksAndQuestions.Values.Where(
                            x => x.BlockId == startLocation.BlockId &&
                                 x.LineNumber >= startLocation.LineNumber &&
                                 x.LineNumber <= endLocation.LineNumber &&
                                 x.Source == Source.Question).ToList();

                        // Only question entries between the two ends are grouped; settings and
                        // page breaks in between are left out.
                        var itemsCount = questions.Count();
                        if (itemsCount > 0)
                        {
                            var addedRandomizations = new List<InsertRotationItem>();
                            rotation.Applied = true;


                            int lineIncrements = 0;
                            do
                            {
                                // For example seven questions with block size 3 give groups
                                // starting at 0, 3 and 6 with sizes 3, 3 and 1, and the loop ends
                                // when 3 times 3 is no longer below 7.
                                int skipQuestions = lineIncrements * rotation.BlockSize;
                                var lineNb = questions.ElementAt(skipQuestions).LineNumber;
                                // The group number becomes the copy number, so the first group's
                                // block has no suffix and later ones get "_2", "_3".
                                var blockName = GetBlockName(lineIncrements + 1, Source.Rotation, rotation.RotationId);
                                // When a page break sits just above the group's first question it
                                // is turned into the block; otherwise a block row is inserted
                                // before that question.
                                ExportDataRowAt(KEY_BLOCK, blockName, string.Empty, string.Empty, string.Empty, lineNb, Source.Rotation);
                                addedRandomizations.Add(new InsertRotationItem(blockName, blockName, rotation.RotationId));
                                var slice = Math.Min(rotation.BlockSize, itemsCount - skipQuestions);
                                // The grouped questions take the id of the newest block so later
                                // steps see them inside it.
                                questions.GetRange(skipQuestions, slice).ForEach(x => x.BlockId = currentBlockNameCopyNumber);
                            } while (itemsCount > ++lineIncrements * rotation.BlockSize);

                            // A new plain block is opened at the first question after the rotated
                            // ones, with the group count added to allow for rows inserted above,
                            // so questions after the rotation do not fall into its last block.
                            var nextPb = insertBlocksAndQuestions.Values.FirstOrDefault(x => x.LineNumber > questions.Last().LineNumber + lineIncrements && x.Source == Source.Question);
                            if (nextPb != null)
                            {
                                var blockName = GetBlockName();
                                ExportDataRowAt(KEY_BLOCK, blockName, string.Empty, string.Empty, string.Empty, nextPb.LineNumber, Source.InitialBlock);
                            }

                            // The randomization names its range from the first group's block to
                            // the last group's block.
                            questionnaireSettingsTable.Rows.Add(new object[] { KEY_RANDOMIZATION,
                                string.Format("{0}-{1}", addedRandomizations.First().StartName, addedRandomizations.Last().EndName),
                                string.Empty,
                                GetRotationPattern(rotation.RotationType),
                                GetRotationSyncValue(rotation, addedRandomizations) });
                        }
                    }
                }
            }
        }

        private void ApplyBlockRotations()
        {
            var addedRandomizations = new List<InsertRotationItem>();
            // Deferred query, so blocks inserted by ApplyQuestionnaireRotations and renamed by
            // SplitBlocks are included.
            var blocksDescending = insertBlocksAndQuestions.Values.Where(x => x.Source is Source.InitialBlock or Source.Procedure or Source.Roster or Source.Rotation).OrderByDescending(x => x.LineNumber);
            // Rotations of single items are written as RANDOMIZATION rows over their first and
            // last item, placed under the nearest block above.
            foreach (DBQuestionnaireRotation rotation in rotations.Where(x => x.Applied ==false && x.BlockSize == 1).OrderBy(x => x.RotationType))
            {
                if (insertBlocksAndQuestions.ContainsKey(rotation.FirstQuestion)
                    && insertBlocksAndQuestions.ContainsKey(rotation.LastQuestion))
                {
                    InsertLocation startLocation = insertBlocksAndQuestions[rotation.FirstQuestion];
                    InsertLocation endLocation = insertBlocksAndQuestions[rotation.LastQuestion];
                    // The nearest block row above the rotation's first item is where the
                    // randomization row goes.
                    InsertLocation blockInsert = blocksDescending.FirstOrDefault(x => x.LineNumber < startLocation.LineNumber);
                    // Only rotations whose two ends lie in the same block are applied.
                    if (startLocation.BlockId == endLocation.BlockId)
                    {
                        rotation.Applied = true;
                        addedRandomizations.Add(new InsertRotationItem(startLocation.Name, endLocation.Name, rotation.RotationId));
                        // The count places each new randomization below the ones already inserted
                        // under the same block, keeping their order.
                        blockInsert.InsertRandomizationCount++;
                        ExportDataRowAt(KEY_RANDOMIZATION, string.Format("{0}-{1}", startLocation.Name, endLocation.Name), string.Empty,
                            GetRotationPattern(rotation.RotationType),
                            GetRotationSyncValue(rotation, addedRandomizations),
                            blockInsert.LineNumber + blockInsert.InsertRandomizationCount, Source.Randomization);
                    }
                }
            }

            //add not applied rotations to the conversion report
            foreach (var rotation in rotations.Where(x => x.Applied ==false).OrderBy(x => x.RotationId))
            {
                // Every rotation still not applied after all steps is reported by id in ascending
                // order.
                conversionReport.NotAppliedRotations.Add(rotation.RotationId);
            }
        }

        private string GetRotationSyncValue(DBQuestionnaireRotation rotation, List<InsertRotationItem> addedRandomizations)
        {
            // The value is the one-based place of the synchronized rotation among those already
            // produced; for example a rotation synced with the second one added gives "2", and an
            // empty string means no sync.
            if (rotation.SyncWithRotationId > 0 && addedRandomizations.Any(x => x.RotationId == rotation.SyncWithRotationId))
                return (addedRandomizations.FindIndex(x => x.RotationId == rotation.SyncWithRotationId) + 1).ToString();
            return string.Empty;
        }

        /// <summary>
        /// Writes one ANSWER row per choice with its code and the flags Default, Visible, Exclusive
        /// and Fixed, plus optional open end, image and branch.
        /// </summary>
        private void ExportChoices(DBQuestion question, bool useImages = false, int? oeHeight = null, int? oeWidth = null)
        {
            if (question.ChoiceCount > 0)
            {
                DataTable table = question.GetChoices(language);

                foreach (DataRow dr in table.Rows)
                {
                    string choiceLabel = ConvertToHtml(dr["Label"].ToString());
                    string choiceImage = choiceLabel;

                    // For image choices the label is the text after the last ';', or empty when
                    // there is none or it is the first character.
                    if (useImages)
                        choiceLabel = (choiceLabel.LastIndexOf(";") > 0 ? choiceLabel.Substring(choiceLabel.LastIndexOf(";") + 1) : string.Empty);

                    var choiceValue = dr["Code"];
                    // Codes starting with "$" are written as empty values.
                    if (choiceValue.ToString().Trim().StartsWith("$"))
                        choiceValue = string.Empty;
                    // Language codes are lower-cased here as in the language lists, so choice
                    // values and language rows match.
                    if (currentQuestionType is "RespondentLanguage")
                        choiceValue = ((string)choiceValue).ToLower();

                    ExportDataRow(KEY_ANSWER, string.Empty, choiceLabel, string.Empty, choiceValue);
                    // An open-end choice gets an open field below it, with the screen's height and
                    // width when given.
                    if (Convert.ToBoolean(dr["AttO"]))
                    {
                        ExportSetting("OpenEndType", OpenEndType.Below.ToString());
                        if (oeHeight != null)
                            ExportSetting("OpenEndHeight", oeHeight.Value);
                        if (oeWidth != null)
                            ExportSetting("OpenEndWidth", oeWidth.Value);
                    }
                    ExportSetting("Default", Convert.ToBoolean(dr["AttD"]));
                    // A choice flagged AttI or AttN is written as not visible.
                    ExportSetting("Visible", !Convert.ToBoolean(dr["AttI"]) && !Convert.ToBoolean(dr["AttN"]));
                    ExportSetting("Exclusive", Convert.ToBoolean(dr["AttX"]));
                    ExportSetting("Fixed", Convert.ToBoolean(dr["AttF"]));
                    if (useImages)
                    {
                        // The image reference runs from "http:" up to and including the image end
                        // marker; if either is missing or out of order the whole label is kept.
                        var imageStart = choiceImage.IndexOf("http:");
                        var imageEnd = choiceImage.IndexOf(CC_CARD_IMAGE_END);
                        if (imageStart > 0 && imageStart < imageEnd)
                        {
                            choiceImage = choiceImage.Substring(imageStart, (imageEnd - imageStart) + CC_CARD_IMAGE_END.Length);
                        }
                        ExportSetting("ImageUrl", choiceImage);
                    }

                    // A choice-level jump becomes a post-answer branch conditioned on this
                    // choice's code; set-variable questions are left out because ExportActions
                    // writes their jumps as preload actions.
                    var skipToChoice = dr["SkipTo"].ToString().ToUpper();
                    if (!string.IsNullOrEmpty(skipToChoice) && !question.IsSetVariableValue)
                        ExportSimpleBranch(KEY_POSTANSWERACTION, question.Alias, skipToChoice, string.Empty, false, code: choiceValue.ToString());
                }
            }
        }

        private void ExtractQuestionType(DBQuestion question, int? type = null)
        {
            // Grid-like screen types map straight to a target type; no screen, Text, Template5,
            // Grid and Section fall through to the question's own properties.
            switch (type ?? 0)
            {
                case ScreenTypes.HybridOpenParallel:
                case ScreenTypes.HybridOpenListBox:
                case ScreenTypes.HybridOpenListBoxOrientation:
                    currentQuestionType = "HybridGrid";
                    break;
                case ScreenTypes.ChoiceParallelOpenEnds:
                case ScreenTypes.ChoiceParallel:
                case ScreenTypes.ChoiceStacked:
                case ScreenTypes.ChoiceVariableChoicesStacked:
                    currentQuestionType = "ChoiceGrid";
                    break;
                case ScreenTypes.RunningTotal:
                    currentQuestionType = "RunningTotal";
                    break;
                case ScreenTypes.DragDropRanking:
                    currentQuestionType = "DragDropRanking";
                    break;
                case ScreenTypes.CardSort:
                    currentQuestionType = "CardSort";
                    break;
                default:
                    ExtractQuestionTypeByProperties(question);
                    break;
            }
        }

        private void ExtractQuestionTypeByProperties(DBQuestion question)
        {
            // The checks run in order and the first match wins, so the alias tests come before any
            // mask test.
            if (question.Alias.Equals("LANG", StringComparison.OrdinalIgnoreCase))
                currentQuestionType = "RespondentLanguage";
            else if (question.Alias.Equals("TZONE", StringComparison.OrdinalIgnoreCase))
                currentQuestionType = "RespondentTimeZone";
            else if (question.Mask.StartsWith("$E") || question.Mask.StartsWith("$R"))
            {
                // Numeric masks become sliders when the question is a slider, else numeric
                // answers.
                switch (question.IsSlider)
                {
                    case true:
                        currentQuestionType = "Slider";
                        break;
                    default:
                        currentQuestionType = "NumericAnswer";
                        break;
                }
            }
            else if (question.Mask.StartsWith("$@"))
                currentQuestionType = "EmailAddressAnswer";
            else if (question.Mask.StartsWith("$D") || question.Mask.StartsWith("$C") && !question.Mask.StartsWith("$CYCLE") || question.Mask.StartsWith("$CH") || question.Mask.StartsWith("$CHS"))
                currentQuestionType = "DateTimeAnswer";
            else if (question.Mask.StartsWith("$T"))
                currentQuestionType = "LookupTable";
            else if (question.Alias.Equals("LANG"))
                currentQuestionType = "RespondentLanguage";
            else if (question.Alias.Equals("TZONE"))
                currentQuestionType = "RespondentTimeZone";
            else if (question.MinAnswers == 0 && question.MaxAnswers == 0 && question.CodeWidth == 0)
                currentQuestionType = "Description";
            else if (question.ChoiceCount > 0)
            {
                // With choices, MaxAnswers of exactly 1 gives radio buttons and any other value
                // check boxes, for example 3 gives CheckBox.
                switch (question.IsSlider)
                {
                    case true:
                        currentQuestionType = "Slider";
                        break;
                    default:
                        currentQuestionType = question.MaxAnswers == 1 ? "RadioButton" : "CheckBox";
                        break;
                }
            }
            else
                currentQuestionType = "TextAnswer";
        }

        /// <summary>
        /// Writes the per-question settings in a fixed order: basic settings, labels, layout, mask,
        /// bounds, requirement, shared choices, elimination, randomization, questionnaire-level
        /// flags and report entries.
        /// </summary>
        private void ExportQuestionSettings(DBQuestion question, bool skipBasicSettings = false)
        {
            // Screens pass skipBasicSettings because they write Active themselves and have no
            // single answer length.
            if (!skipBasicSettings)
            {
                ExportSetting("Active", question.Active.ToString());
                // Date answers get no maximum length.
                if (currentQuestionType != "DateTimeAnswer")
                    ExportSetting("MaxAnswerLength", question.CodeWidth);
            }
            if (!string.IsNullOrEmpty(question.GetShortLabel(language)))
            {
                ExportSetting("ShortText", ConvertToHtml(question.GetShortLabel(language)));
            }

            // A slider with a numeric mask is continuous; any other slider is discrete.
            if (question.IsSlider)
            {
                ExportSetting("Type", question.Mask.StartsWith("$E") || question.Mask.StartsWith("$R") ? "Continuous" : "Discrete");
            }
            // Several choice columns lay choices out horizontally unless the question asks for
            // vertical layout.
            if (question.ChoicesColumnCount > 1 && !question.ChoicesVerticalLayout)
            {
                ExportSetting("DisplayOrder", DisplayOrder.Horizontal);
            }
            if (question.ChoicesColumnCount > 1)
            {
                ExportSetting("NumberOfColumns", question.ChoicesColumnCount);
            }
            // Language and time zone questions are shown as radio buttons.
            if (currentQuestionType == "RespondentTimeZone" || currentQuestionType == "RespondentLanguage")
            {
                ExportSetting("ControlType", "RadioButton");
            }

            ExportQuestionSettingsFromMask(question);

            ExportMinMaxSettings(question);

            // A question that needs no answers is written as not required.
            if (question.MinAnswers == 0)
            {
                ExportSetting("AnswerRequired", "No");
            }

            if (!string.IsNullOrEmpty(question.SameCodeAsQuestion))
            {
                ExportSetting("UseSameChoicesAs", question.SameCodeAsQuestion);
            }

            if (question.EliminateChoicesUpTo > 0)
            {
                ExportExclusionList(question);
            }

            if (!string.IsNullOrEmpty(question.EliminateChoicesAccordingTo))
            {
                // Elimination by other questions is kept only for choice-based types; the rest are
                // reported as not converted.
                if (currentQuestionType == "RadioButton"
                || currentQuestionType == "CheckBox"
                || currentQuestionType == "DropDownList"
                || currentQuestionType == "ChoiceGrid"
                || currentQuestionType == "CardSort"
                || currentQuestionType == "DragDropRanking"
                || currentQuestionType == "RespondentLanguage"
                || currentQuestionType == "RespondentTimeZone")
                {
                    ExportEliminateIf(question);
                }
                else
                {
                    conversionReport.UnsupportedEliminateIf.Add(question.Alias);
                }
            }

            ExportRandomization(question);

            // Completion, quit and resume questions are questionnaire-level settings, so their
            // rows go to the settings table rather than under the question.
            if (question.IsCompletionQuestion)
                questionnaireSettingsTable.Rows.Add(new object[] { KEY_SETTING, KEY_COMPLETION_QUESTION, string.Empty, string.Empty, question.Alias });
            if (question.IsInterruptionQuestion)
            {
                // Marking an interruption question makes the quit button branch to it.
                questionnaireSettingsTable.Rows.Add(new object[] { KEY_SETTING, KEY_QUIT_BUTTON_ACTION, string.Empty, string.Empty, QuitButtonActions.BranchTo });
                questionnaireSettingsTable.Rows.Add(new object[] { KEY_SETTING, KEY_QUIT_BUTTON_BRANCH_TO_QUESTION, string.Empty, string.Empty, question.Alias });
            }
            if (question.IsIntroductionQuestion)
            {
                // An introduction question is used as the resume point for both completed and not
                // completed interviews.
                questionnaireSettingsTable.Rows.Add(new object[] { KEY_SETTING, KEY_SETTING_RESUMECOMPLETEDQUESTION, string.Empty, string.Empty, question.Alias });
                questionnaireSettingsTable.Rows.Add(new object[] { KEY_SETTING, KEY_SETTING_RESUMENOTCOMPLETEDQUESTION, string.Empty, string.Empty, question.Alias });
            }

            // Nested rosters are not converted and are reported by alias.
            if (question.LevelCount > 1)
                conversionReport.UnsupportedNestedRosters.Add(question.Alias);
            if ((question.MaxAnswers > 1) && (question.IsSlider && (question.Mask.StartsWith("$E") || question.Mask.StartsWith("$R"))
                || currentQuestionType == "DateTimeAnswer"
                || currentQuestionType == "EmailAddressAnswer"
                || currentQuestionType == "DateTimeAnswer"
                || currentQuestionType == "NumericAnswer"
                || currentQuestionType == "TextAnswer"))
                conversionReport.UnsupportedMaxAnswersForCountinuous.Add(question.Alias);


        }

        /// <summary>
        /// A mask bound greater than zero is written as MinValue or MaxValue and takes precedence
        /// over answer counts; otherwise a positive answer count becomes MinRequiredAnswers or
        /// MaxAllowedAnswers.
        /// </summary>
        private void ExportMinMaxSettings(DBQuestion question)
        {
            if (question.MaskNumericLowerBound > 0)
            {
                // Date bounds are reformatted to the mask's date format; an empty result writes
                // nothing.
                string valueAsStr = currentQuestionType == "DateTimeAnswer" ? ExtractDateTimeValueFromFormat(question, question.MaskNumericLowerBound) : question.MaskNumericLowerBound.ToString();
                if (!string.IsNullOrEmpty(valueAsStr))
                    ExportSetting("MinValue", valueAsStr);
            }
            else if (question.MinAnswers > 0)
            {
                ExportSetting("MinRequiredAnswers", question.MinAnswers);
            }

            if (question.MaskNumericUpperBound > 0)
            {
                string valueAsStr = currentQuestionType == "DateTimeAnswer" ? ExtractDateTimeValueFromFormat(question, question.MaskNumericUpperBound) : question.MaskNumericUpperBound.ToString();
                if (!string.IsNullOrEmpty(valueAsStr))
                    ExportSetting("MaxValue", valueAsStr);
            }
            else if (question.MaxAnswers > 0)
            {
                ExportSetting("MaxAllowedAnswers", question.MaxAnswers);
            }
        }

        private void ExportQuestionSettingsFromMask(DBQuestion question)
        {
            // A trailing space is added so IndexOf(' ') always finds the end of the first token,
            // even when the mask has only one.
            string questionMask = question.Mask + " ";
            if (question.Mask.Length > 0)
            {
                if (question.Mask.StartsWith("$R."))
                {
                    // For example "$R.2" gives NumberOfDecimals "2", the text between "$R." and
                    // the first space.
                    ExportSetting("NumberOfDecimals", questionMask.Substring(3, questionMask.IndexOf(' ') - 3));
                }
                else if (question.Mask.StartsWith("$T"))
                {
                    // A lookup mask's table name is the text after the first space, trimmed.
                    ExportSetting("Name", question.Mask.Substring(questionMask.IndexOf(' ')).Trim());
                }
                else if (question.Mask.StartsWith("$L"))
                {
                    ExportSetting("CaseMode", (byte)CaseCharacterMode.LowerCase);
                }
                else if (question.Mask.StartsWith("$P"))
                {
                    ExportSetting("CaseMode", (byte)CaseCharacterMode.ProperCase);
                }
                else if (question.Mask.StartsWith("$D") || question.Mask.StartsWith("$C") && !question.Mask.StartsWith("$CYCLE") || question.Mask.StartsWith("$CH") || question.Mask.StartsWith("$CHS"))
                {
                    // "$CH" masks carry a time as well as a date.
                    var isDateTime = question.Mask.StartsWith("$CH") || question.Mask.StartsWith("$CHS");
                    if (isDateTime)
                    {
                        ExportSetting("Type", "DateTime");
                    }

                    // IndexOf gives -1 when the tag is missing, which becomes 6, so the test
                    // against 7 holds only when the tag was found.
                    var tagLocation = questionMask.IndexOf("format=", StringComparison.OrdinalIgnoreCase) + 7;
                    if (tagLocation > 7)
                    {
                        // The format runs from after "format=" to the next space.
                        var dateFormat = questionMask.Substring(tagLocation, questionMask.IndexOf(' ', tagLocation) - tagLocation);
                        // In .NET formats "mm" means minutes and "MM" months, so short formats
                        // have "mm" turned into "MM"; for example "dd/mm/yy" becomes "dd/MM/yy".
                        if (dateFormat.Length <= 8 && dateFormat.IndexOf("mm") >= 0)
                        {
                            dateFormat = dateFormat.Replace("mm", "MM");
                        }
                        ExportSetting("DateFormat", dateFormat);
                    }
                    else
                    {
                        // Without a format tag a date defaults to "yyyyMMdd", plus "hhmm" for
                        // date-times.
                        ExportSetting("DateFormat", "yyyyMMdd");
                        if (isDateTime)
                        {
                            ExportSetting("TimeFormat", "hhmm");
                        }
                    }
                    // A mask containing "split" after its first character shows date parts
                    // separately; otherwise a calendar is shown.
                    if (question.Mask.IndexOf("split", StringComparison.OrdinalIgnoreCase) > 0)
                        ExportSetting("DisplayOptions", "DisplaySeparateParts");
                    else
                        ExportSetting("DisplayOptions", "DisplayCalendar");
                }
                else if (question.Mask.IndexOf('$') == -1)
                {
                    ExportSetting("ValidationMask", question.Mask);
                }

                // These mask prefixes have no target equivalent and are reported, independent of
                // the branches above.
                if (question.Mask.StartsWith("$SQL")
                     || question.Mask.StartsWith("$PRONTO")
                     || (question.Mask.StartsWith("$PANEL") && !question.Mask.StartsWith("$PANEL UPDATEREWARD AMOUNT"))
                     || question.Mask.StartsWith("$X") || question.Mask.StartsWith("$N") || question.Mask.StartsWith("$I"))
                {
                    conversionReport.QuestionMasks.Add(new UnsuportedQuestionMask(question.Alias, question.Mask));
                }

                if (string.IsNullOrEmpty(question.Mask) && currentQuestionType == "TextAnswer")
                {
                    ExportSetting("CaseMode", (byte)CaseCharacterMode.NoCase);
                }
            }
        }

        /// <summary>
        /// Turns a numeric bound stored as yyyyMMdd digits into the question's date format; the
        /// digits are returned unchanged when the mask has no format tag or they are not a valid
        /// date, and an empty string is returned for non-date types.
        /// </summary>
        private string ExtractDateTimeValueFromFormat(DBQuestion question, int value)
        {
            string stringValue = value.ToString();
            var tagLocation = 0;
            if (currentQuestionType == "DateTimeAnswer")
            {
                if ((tagLocation = question.Mask.IndexOf("format=", StringComparison.OrdinalIgnoreCase)) >= 0 && DateTime.TryParseExact(value.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dtValue))
                {
                    string questionMask = question.Mask + " ";
                    tagLocation += 7;
                    string mask = questionMask.Substring(tagLocation, questionMask.IndexOf(' ', tagLocation) - tagLocation);
                    // Here only formats of five to eight characters get "mm" turned into "MM".
                    if (mask.Length > 4 && mask.Length <= 8 && mask.IndexOf("mm") >= 0)
                    {
                        mask = mask.Replace("mm", "MM");
                    }
                    stringValue = dtValue.ToString(mask);
                }
            }
            else
            {
                stringValue = string.Empty;
            }
            return stringValue;
        }

        /// <summary>
        /// Choices from index EliminateChoicesUpTo onward are listed as excluded from elimination;
        /// for example a value of 3 with five choices lists the codes of the fourth and fifth
        /// choices, and an empty list writes nothing.
        /// </summary>
        private void ExportExclusionList(DBQuestion question, string excludeSetting = "EliminationExcludedFields")
        {
            List<string> list = new List<string>();
            DataTable table = question.GetChoices(language);
            for (int i = question.EliminateChoicesUpTo; i < table.Rows.Count; i++)
            {
                list.Add((string)table.Rows[i]["Code"]);
            }
            if (list.Count > 0)
                ExportSetting(excludeSetting, string.Join<string>(",", list));
        }

        private void ExportRandomization(DBQuestion question, string patternSetting = "RandomizationPattern", string syncIdSetting = "RandomizationSynchronizedQuestionId")
        {
            // Synchronization with another question takes precedence over the question's own order
            // pattern.
            if (!string.IsNullOrEmpty(question.ChoicesOrderSyncWith))
            {
                ExportSetting(patternSetting, RandomizationPattern.Synchronized);
                ExportSetting(syncIdSetting, question.ChoicesOrderSyncWith);
            }
            else if (question.ChoicesOrderPresentation > 0)
            {
                ExportSetting(patternSetting, GetRandomizationPattern(question.ChoicesOrderPresentation));
            }
        }

        /// <summary>
        /// Uses the first unapplied rotation lying entirely within the range as the randomization
        /// of a grid's rows, columns or cards, and marks rows outside it as fixed.
        /// </summary>
        private void ExportRandomizationFromRotation(DBQuestion startQuestion, DBQuestion endQuestion,
            string patternSetting = "RandomizationPattern", string patternGroupSetting = "RandomizationGroupCount", string syncIdSetting = "RandomizationSynchronizedQuestionId",
            int? columnRotateSize = null)
        {
            DBQuestionnaireRotation rotation = rotations.FirstOrDefault(x =>
                 x.Applied ==false && startQuestion.Position <= x.FirstQuestionPosition(questionnaire) &&
                 x.LastQuestionPosition(questionnaire) <= endQuestion.Position);
            if (rotation != null)
            {
                // Column randomization also needs IsColumnRotation to confirm the rotation lines
                // up with the grid rows.
                if (columnRotateSize == null || IsColumnRotation(startQuestion, endQuestion, columnRotateSize.Value))
                {
                    var lastQuestion = questionnaire.GetQuestionByAlias(rotation.LastQuestion);
                    if (lastQuestion is not null && lastQuestion.Position <= endQuestion.Position)
                    {
                        ExportSetting(patternSetting, GetRotationPattern(rotation.RotationType));
                        // A synchronized rotation names the first question of the rotation it
                        // follows; otherwise the block size is written as the group count.
                        if (rotation.SyncWithRotationId > 0)
                        {
                            var syncRotation = rotations.FirstOrDefault(x => x.RotationId == rotation.SyncWithRotationId);
                            if (syncRotation != null)
                                ExportSetting(syncIdSetting, syncRotation.FirstQuestion);
                        }
                        else if (rotation.BlockSize > 0)
                        {
                            ExportSetting(patternGroupSetting, rotation.BlockSize);
                        }
                    }

                    // For example with range 10 to 15 and a rotation over 11 to 15, the first row
                    // is fixed; a rotation ending before 15 would also fix row 6, the last one.
                    if (rotation.FirstQuestionPosition(questionnaire) != startQuestion.Position)
                        currentFixedRows.Add(1);

                    if (rotation.LastQuestionPosition(questionnaire) != endQuestion.Position)
                        currentFixedRows.Add(endQuestion.Position - startQuestion.Position + 1);
                    // Marking the rotation applied keeps it from being used again for the other
                    // axis or by the block steps.
                    rotation.Applied = true;
                }
            }
        }

        /// <summary>
        /// Parses the space-separated list of questions that drive elimination into answered and
        /// not-answered lists, expanding ranges, and writes each list only when it is not empty.
        /// </summary>
        private void ExportEliminateIf(DBQuestion question, string eliminateIfSetting = "EliminateChoicesIfVariablesAnswered", string eliminateIfNotSetting = "EliminateChoicesIfVariablesNotAnswered")
        {
            var eliminateFrom = question.EliminateChoicesAccordingTo.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var eliminateIf = new List<string>();
            var eliminateIfNot = new List<string>();
            var addCondition = new Action<bool, string>((neg, cond) =>
            {
                if (neg)
                    eliminateIfNot.Add(cond);
                else
                    eliminateIf.Add(cond);
            });

            for (int i = 0; i != eliminateFrom.Length; i++)
            {
                // "NOT" or "NON" negates the token that follows it, which is then read instead.
                var negativeCondition = eliminateFrom.ElementAt(i).Equals("NOT", StringComparison.OrdinalIgnoreCase) || eliminateFrom.ElementAt(i).Equals("NON", StringComparison.OrdinalIgnoreCase);
                var condition = eliminateFrom.ElementAt(negativeCondition ? ++i : i);

                //No question range
                if (condition.IndexOf('-') <= 0)
                {
                    // A token with no dash, or with a dash as its first character, is kept as one
                    // name.
                    addCondition(negativeCondition, condition);
                    continue;
                }

                 //question ranges
                var splittedQuestionRange = condition.Split('-');
                // A range with unknown ends, or with the first end not before the last, adds
                // nothing.
                if (splittedQuestionRange.Length == 2)
                {
                    var firstQuestion = questionnaire.GetQuestionByAlias(splittedQuestionRange[0]);
                    var lastQuestion = questionnaire.GetQuestionByAlias(splittedQuestionRange[1]);
                    if (firstQuestion != null && lastQuestion != null && firstQuestion.Position < lastQuestion.Position)
                    {
                        addCondition(negativeCondition, firstQuestion.Alias);
                        // Positions are one-based and GetQuestionByIndex takes position minus one,
                        // so for "A-D" at positions 5 to 8 the loop adds the questions at
                        // positions 6 and 7 between A and D.
                        for (int j = firstQuestion.Position; j < lastQuestion.Position - 1; j++)
                        {
                            DBQuestion loopQuestion = questionnaire.GetQuestionByIndex(j);
                            if (loopQuestion is not null)
                            {
                                addCondition(negativeCondition, loopQuestion.Alias);
                            }
                        }
                        addCondition(negativeCondition, lastQuestion.Alias);
                    }
                }
            }
            if (eliminateIf.Count > 0)
                ExportSetting(eliminateIfSetting, string.Join(",", eliminateIf));
            if (eliminateIfNot.Count > 0)
                ExportSetting(eliminateIfNotSetting, string.Join(",", eliminateIfNot));
        }

        private void ExportActions(DBQuestion question)
        {
            // Conditions already written as skip logic by a screen or card are not written again.
            if (question.HasCondition && !question.AppliedSkip)
            {
                // A set-variable question stores its condition as a formula into its own variable,
                // then branches on its choices and moves one question forward.
                if (question.IsSetVariableValue)
                {
                    // SET VAR
                    ExportActionRow(KEY_PRELOADACTION, string.Empty, string.Empty, QuestionActionType.SetVariableValue, string.Empty);
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, SetVariableValueProperties.VariableId, question.Alias);
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, SetVariableValueProperties.ValueType, "Formula");
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, SetVariableValueProperties.Value, question.Condition);

                    // Skip choices
                    if (question.ChoiceCount > 0)
                    {
                        // Choices with a jump target are taken in code order, each as a branch
                        // taken when that code is the answer.
                        DataRow[] drArray = question.GetChoices(language).Select("SkipTo <> '' ", "Code ASC");
                        for (int i = 0; i < drArray.Length; i++)
                            ExportSimpleBranch(KEY_PRELOADACTION, question.Alias, drArray[i]["SkipTo"].ToString().ToUpper(), string.Empty, false, code: drArray[i]["Code"].ToString());
                    }

                    // Auto-skip
                    ExportActionRow(KEY_PRELOADACTION, string.Empty, string.Empty, QuestionActionType.BranchTo, string.Empty);
                    // After the set-variable action a relative branch of 1 moves forward without
                    // cleaning answers.
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, BranchToProperties.Question, "1");
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, BranchToProperties.Relative, QuestionActionBranchingType.ForwardRelative);
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, BranchToProperties.AutoClean, false);

                    // Marks the condition as used so it is not written twice.
                    question.AppliedSkip = true;
                }
                else if (question.IsSkipToNext && IsMultiQuestionScreen)
                {
                    // Inside Template5, Grid and Section screens a skip-to-next condition becomes
                    // skip logic, since its questions share a page.
                    ExportActionRow(KEY_SKIPLOGIC, String.Empty, String.Empty, SkipLogicSyntaxType.Advanced, question.Condition);
                }
                else
                {
                    // Otherwise the condition branches to SkipTo when true and to ElseTo when
                    // false, each written only when its target is set.
                    ExportSimpleBranch(KEY_PRELOADACTION, question.Alias, question.SkipTo, question.Condition, false);
                    ExportSimpleBranch(KEY_PRELOADACTION, question.Alias, question.ElseTo, question.Condition, true);
                }
            }

            // These masks also carry an action: send mail, a selection, or a panelist reward.
            if (question.Mask.StartsWith("$SENDMAIL"))
            {
                ExportSendEmail(question);
            }
            else if (question.Mask.StartsWith("$S "))
            {
                ExportSelection(question);
            }
            else if (question.Mask.StartsWith("$PANEL UPDATEREWARD AMOUNT="))
            {
                ExportPanelistReward(question);
            }

            // A message starting "URL=" makes the question end the survey and send the respondent
            // to the rest of the message.
            string message = ConvertRecalls(question.GetMessage(language));
            if (message.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
            {
                ExportSimpleBranch(KEY_PRELOADACTION, question.Alias, "END", null, false, exitUrl: message.Substring(4));
            }
        }

        /// <summary>
        /// Builds a send-mail action: subject from the message, body from the long label, and
        /// further properties from KEY=VALUE tokens in the mask.
        /// </summary>
        private void ExportSendEmail(DBQuestion question)
        {
            // Tokens are split on spaces, so a value cannot contain a space.
            var mask = question.Mask.Substring(question.Mask.IndexOf(' ')).Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (mask.Length > 0)
            {
                var sendEmailProperties = typeof(Torrira.Business.Acuity.SendEmailProperties);
                ExportActionRow(KEY_PRELOADACTION, string.Empty, string.Empty, QuestionActionType.SendEmail, string.Empty);
                ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, SendEmailProperties.Subject, ConvertRecalls(question.GetMessage(language)));
                ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, SendEmailProperties.Body, ConvertToHtml(question.GetLongLabel(language)));
                foreach (var value in mask)
                {
                    var keyVal = value.Trim().Split(new char[] { '=' }, 2);
                    if (keyVal.Length == 2)
                    {
                        // A key is accepted only if it matches, ignoring case, a public static
                        // field of SendEmailProperties, and that field's own name is written;
                        // unknown keys are ignored.
                        var field = sendEmailProperties.GetField(keyVal[0], System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public);
                        if (field != default(System.Reflection.FieldInfo))
                        {
                            ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, field.Name, ConvertRecalls(keyVal[1]));
                        }
                    }
                }
            }
        }
        //$S CO="Auto" CO="Home" CO="Standing" NS=3 CO="" CO="" PR="SecretKey()" SC="" IN="'V1' > 0"	
        private void ExportSelection(DBQuestion question)
        {
            // Builds a selection action from a "$S" mask: CO values, PR, IN and SC formulas, and
            // one selection variable per mention.
            int selection = 0;
            // "NS=" gives the number of selections; when it is missing or not a number, one is
            // used.
            var indexOfNs = question.Mask.IndexOf("NS=") + 3;
            var endOfNs = (question.Mask + " ").IndexOf(' ', indexOfNs);
            if (indexOfNs < 3 || !int.TryParse(question.Mask.Substring(indexOfNs, endOfNs - indexOfNs), out selection))
                selection = 1;

            ExportActionRow(KEY_PRELOADACTION, string.Empty, string.Empty, QuestionActionType.Selection, string.Empty);
            ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, SelectionProperties.AffectedRow, "[$ROW]");

            // Everything after the NS token is split into statements at ';'.
            var splittedStatement = question.Mask.Substring(endOfNs).Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Splits at spaces that have an even number of double quotes after them, so spaces
            // inside quoted values are kept.
            var split = new Regex(" (?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))", RegexOptions.Compiled);
            foreach (string statement in splittedStatement)
            {
                // Properties are sorted by text, so CO rows come before IN, PR and SC.
                var properties = split.Split(statement).Where(x => !string.IsNullOrEmpty(x)).ToArray().OrderBy(x => x);
                foreach (var property in properties)
                {
                    var keyVal = property.Trim().Split(new char[] { '=' }, 2);
                    if (keyVal.Length == 2)
                    {
                        // Surrounding double quotes are removed from each value.
                        var value = Regex.Replace(keyVal[1].Trim(), "^\"|\"$", "");

                        switch (keyVal[0].ToUpper())
                        {
                            case "CO":
                                ExportActionRow(KEY_SELECTION, string.Empty, string.Empty, string.Empty, value);
                                break;
                            case "PR":
                                ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, "Priority", value);
                                break;
                            case "IN":
                                ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, "InclusionFormula", value);
                                break;
                            case "SC":
                                ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, "ScoreFormula", value);
                                break;
                        }
                    }
                }
            }

            DBQuestion loopQuestion = question;
            int min = 1, row = 1;
            // Mentions fill the current question up to its MaxAnswers and then move to the next
            // position; for example three selections with MaxAnswers 2 give mentions 1 and 2 of
            // this question and mention 1 of the next, ending with row 2.
            for (var i = 0; i != selection; i++)
            {
                if (min > loopQuestion.MaxAnswers)
                {
                    loopQuestion = questionnaire.GetQuestionByIndex(loopQuestion.Position);
                    min = 1;
                    row++;
                }
                if (loopQuestion != null)
                {
                    ExportActionRow(KEY_SELECTION_VARIABLE, string.Empty, string.Empty, string.Empty, loopQuestion.Alias);
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, "Mention", min++);
                }
            }

            // The final jump skips forward over all rows used; row 2 gives "/+2".
            ExportSimpleBranch(KEY_PRELOADACTION, question.Alias, "/+" + row, string.Empty, false);
        }

        /// <summary>
        /// Builds a reward action from the value after the first '=' in the mask; a recall in angle
        /// brackets becomes square brackets, and any other value must be an integer or nothing is
        /// written.
        /// </summary>
        private void ExportPanelistReward(DBQuestion question)
        {
            var properlyFormated = true;
            var rewardIndex = question.Mask.IndexOf("=") + 1;
            var point = question.Mask.Substring(rewardIndex).Trim();
            if (point.IndexOf('<') != -1)
            {
                point = point.Replace('<', '[').Replace('>', ']');
            }
            else
            {
                var val = 0;
                properlyFormated = int.TryParse(point, out val);
            }

            if (properlyFormated)
            {
                ExportActionRow(KEY_PRELOADACTION, string.Empty, string.Empty, QuestionActionType.PanelistReward, string.Empty);
                ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, PanelistRewardProperties.Points, point);
            }
        }
        /// <summary>
        /// Writes one branch or exit action with its properties and, when given, its execution
        /// condition; an empty target writes nothing.
        /// </summary>
        private void ExportSimpleBranch(string actionType, string alias, string skip, string condition, bool negative, string code = null, string exitUrl = null)
        {
            if (!string.IsNullOrEmpty(skip))
            {
                // "END" and "FIN", with or without a leading slash, end the survey as screened
                // out, optionally going to an exit URL; the comparison is case-sensitive.
                if (skip.Equals("END") || skip.Equals("/END") || skip.Equals("FIN") || skip.Equals("/FIN"))
                {
                    ExportActionRow(actionType, string.Empty, string.Empty, QuestionActionType.ExitSurvey, string.Empty);
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, ExitSurveyProperties.Status, DispositionCode.ScreenedOut);
                    if (exitUrl != null)
                        ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, ExitSurveyProperties.ExitUrl, exitUrl);
                }
                else
                {
                    ExportActionRow(actionType, string.Empty, string.Empty, QuestionActionType.BranchTo, string.Empty);
                    // A leading slash turns off answer cleaning; for example "/+2" gives AutoClean
                    // false, question "+2" and a relative branch, while "Q10" gives AutoClean true
                    // and an absolute branch.
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, BranchToProperties.AutoClean, !skip.StartsWith("/"));
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, BranchToProperties.Question, skip.Replace("/", string.Empty));
                    ExportActionRow(KEY_PROPERTY, string.Empty, string.Empty, BranchToProperties.Relative, skip.Contains("+") ? QuestionActionBranchingType.ForwardRelative : QuestionActionBranchingType.ForwardAbsolute);
                }

                // A choice code makes the branch depend on this question's answer equal to that
                // code; otherwise the free condition is used, wrapped as "NOT (...)" for the else
                // branch.
                if (code != null)
                {
                    ExportActionRow(KEY_EXECUTIONCONDITION, string.Empty, string.Empty, ConditionType.Or, string.Empty);
                    ExportActionRow(KEY_CONDITION, alias, string.Empty, OperatorType.Equals, code);
                }
                else if (!string.IsNullOrEmpty(condition))
                {
                    if (negative)
                    {
                        condition = "NOT (" + condition + ")";
                    }
                    ExportActionRow(KEY_EXECUTIONCONDITION, string.Empty, string.Empty, SkipLogicSyntaxType.Advanced, condition);
                }
            }
        }

        /// <summary>
        /// Called for every question of a grid; actions are written only for questions with a
        /// condition or an "$S" mask whose skip was not already applied, and skip-to-next
        /// conditions are left out for hybrid grids and running totals.
        /// </summary>
        public void ExtractActionFromScreenQuestion(DBQuestion question, int startScreenPosition, int questionsPerRow)
        {
            if (question.HasCondition || question.Mask.StartsWith("$S"))
            {
                if (!question.AppliedSkip)
                {
                    if ((currentQuestionType != "HybridGrid" && currentQuestionType != "RunningTotal") || !question.IsSkipToNext)
                    {
                        ExportActions(question);
                    }
                }
            }
        }

        #region Row functions
        private void ExportBlockDataRow(string name, Source blockSource)
        {
            // Only plain blocks advance the counter; roster and procedure blocks share the id of
            // the block before them.
            if (blockSource is Source.InitialBlock)
                currentBlockNameCopyNumber++;
            dataTable.Rows.Add(new object[] { KEY_BLOCK, name, string.Empty, string.Empty, string.Empty });
            // Dictionary.Add throws when a block with the same name was already recorded.
            insertBlocksAndQuestions.Add(name, new InsertLocation(name, currentBlockNameCopyNumber, currentExportLine, blockSource));
            currentExportLine++;
        }

        private void ExportPageBreakRow()
        {
            // The line number in the key keeps page-break keys unique.
            var pageBreakKey = KEY_PAGEBREAK + currentExportLine.ToString() ;
            insertBlocksAndQuestions.Add(pageBreakKey, new InsertLocation(pageBreakKey, currentBlockNameCopyNumber, currentExportLine, Source.PageBreak));
            dataTable.Rows.Add(new object[] { KEY_PAGEBREAK});
            currentExportLine++;
        }

        private void ExportDataRow(string key, string name, string title, object type, object value)
        {
            if (key is KEY_QUESTION)
            {
                // A page break is inserted before a question only in full exports, when
                // PageBreakRequired allows it, and when the last recorded entry is a question, so
                // none follows a block or another break.
                if (exportSubset == false && PageBreakRequired(name) && insertBlocksAndQuestions.Values.Last().Source == Source.Question)
                {
                    ExportPageBreakRow();
                }
                // Question entries are what SplitBlocks and the rotation steps count, so every
                // QUESTION row must be recorded here.
                insertBlocksAndQuestions.Add(name, new InsertLocation(name, currentBlockNameCopyNumber, currentExportLine, Source.Question));
            }

            dataTable.Rows.Add(new object[] { key, name, title, type, value });
            currentExportLine++;
        }

        /// <summary>
        /// Places a block or randomization row at a given index; a block just below a page break
        /// takes over that page-break row instead of adding one.
        /// </summary>
        private void ExportDataRowAt(string key, string name, string title, object type, object value, int insertAt, Source source)
        {
            // The nearest recorded entry above the target index decides whether a page break can
            // be reused.
            var pageBreak = insertBlocksAndQuestions.Values.Where(x => x.LineNumber < insertAt).OrderByDescending(x => x.LineNumber).FirstOrDefault();
            if (pageBreak is not null && key == KEY_BLOCK && pageBreak.Source == Source.PageBreak)
            {
                dataTable.Rows[pageBreak.LineNumber][INDEX_ITEM] = KEY_BLOCK;
                dataTable.Rows[pageBreak.LineNumber][INDEX_NAME] = name;
                pageBreak.Name = name;
                // Reusing the row keeps every other row index unchanged and does not advance the
                // block counter.
                pageBreak.Source = source;
            }
            else
            {
                DataRow dr = dataTable.NewRow();
                dr.ItemArray = new object[] { key, name, title, type, value };
                // Inserting moves every later row down by one, while the line numbers already
                // stored for later entries keep their old values.
                dataTable.Rows.InsertAt(dr, insertAt);
                currentExportLine++;
                if (key == KEY_BLOCK)
                    insertBlocksAndQuestions.Add(name, new InsertLocation(name, ++currentBlockNameCopyNumber, insertAt, source));
            }
        }

        private void ExportDataRow(object[] values)
        {
            dataTable.Rows.Add(values);
            currentExportLine++;
        }

        private void ExportActionRow(params object[] fields)
        {
            // Actions of grid screens are buffered so they follow the screen's rows; section
            // screens and single questions write them at once.
            if (IsScreenProcess && currentScreen.Type is not ScreenTypes.Section)
                questionActions.Rows.Add(fields);
            else
                ExportDataRow(fields);
        }

        private void ExportSetting(string name, object value)
        {
            // A SETTING row applies to the nearest item row above it, so settings must be written
            // straight after their item.
            dataTable.Rows.Add(new object[] { KEY_SETTING, name, string.Empty, string.Empty, value });
            currentExportLine++;
        }
        #endregion

        #region Conversion report
        /// <summary>
        /// Records screen templates that change in conversion: Template5 screens with more than one
        /// question per row, Text screens, and screens with more than one question per page, each
        /// alias reported once.
        /// </summary>
        public void VerifyQuestionConversion(DBQuestion question, ScreenSettingProperties ssp = null)
        {
            if (currentScreen is not null)
            {
                if (currentScreen.Type == ScreenTypes.Template5)
                {
                    // Template5 settings are read only when the caller passed none; section
                    // sub-screens pass their own and are not checked here.
                    if (ssp is null)
                    {
                        var screens = currentScreen.GetSettings(language, languages);
                        if (screens is not null)
                            ssp = screens.Screens.FirstOrDefault();
                        if (ssp != null && ssp.QuestionsPerRow > 1)
                            conversionReport.Template5Conversions.Add(question.Alias);
                    }
                }
                else if (currentScreen.Type == ScreenTypes.Text)
                    conversionReport.TemplateTextConversions.Add(question.Alias);
                if (ssp != null && ssp.QuestionsPerPage > 1 && !conversionReport.TemplatePerPageSettings.Contains(question.Alias))
                    conversionReport.TemplatePerPageSettings.Add(question.Alias);
            }
        }
        public string ExtractReport
        {
            get
            {
                // Each entry is a resource placeholder followed by its details, in a fixed order
                // of categories, joined with "<br/>".
                var report = new List<string>();
                foreach (var item in conversionReport.QuestionMasks)
                    report.Add(string.Format("##InlineTexts_ExtractUnsupportedMask##:{0},{1}", item.Mask, item.QuestionName));
                foreach (var item in conversionReport.UnsupportedMaxAnswersForCountinuous)
                    report.Add(string.Format("##InlineTexts_ExtractUnsupportedMaxAnswers##:{0}", item));
                foreach (var item in conversionReport.TemplatePerPageSettings)
                    report.Add(string.Format("##InlineTexts_ExtractUnsupportedTemplatePerPage##:{0}", item));
                foreach (var item in conversionReport.Template5Conversions)
                    report.Add(string.Format("##InlineTexts_ExtractUnsupportedTemplate5##:{0}", item));
                foreach (var item in conversionReport.TemplateTextConversions)
                    report.Add(string.Format("##InlineTexts_ExtractUnsupportedTemplateText##:{0}", item));
                foreach (var item in conversionReport.UnsupportedEliminateIf)
                    report.Add(string.Format("##InlineTexts_UnsupportedEliminateIf##:{0}", item));
                foreach (var item in conversionReport.ChoiceGridColumnColors)
                    report.Add(string.Format("##InlineTexts_UnsupportedChoiceGridColumnColor##:{0}", item));
                foreach (var item in conversionReport.UnsupportedNestedRosters)
                    report.Add(string.Format("##InlineTexts_ExtractUnsupportedRoster##:{0}", item));
                foreach (var item in conversionReport.NotAppliedRotations)
                    report.Add(string.Format("##InlineTexts_ExtractNotAppliedRotations##:{0}", item));

                return string.Join("<br/>", report);
            }
        }
        #endregion

        #region Dirty methods
        private void AddTempRows(params object[] beforeRow)
        {
            // With nothing buffered, the leading row is not written either.
            if (tempTable.Rows.Count > 0)
            {
                if (beforeRow is not null && beforeRow.Length > 0)
                    ExportDataRow(beforeRow);
                foreach (DataRow dr in tempTable.Rows)
                    ExportDataRow(dr.ItemArray);
                tempTable.Rows.Clear();
            }
        }

        private void AddQuestionActions()
        {
            // Buffered actions are written and cleared only when more than one row is held.
            if (questionActions.Rows.Count > 1)
            {
                foreach (DataRow dr in questionActions.Rows)
                    ExportDataRow(dr.ItemArray);
                questionActions.Rows.Clear();
            }
        }

        private void AddQuestionnaireSettingsRows()
        {
            var languagesTable = questionnaire.GetLanguageCodes();
            foreach (var itemRow in languagesTable.Rows)
            {
                var languageCode = ((DataRow)itemRow)["LangCode"].ToString();
                // Language codes are lower-cased, and the primary language, compared as stored, is
                // marked Default.
                questionnaireSettingsTable.Rows.Add(new object[] { KEY_LANGUAGE, languageCode.ToLower(), string.Empty, string.Empty, languageCode == language ? "Default" : string.Empty });
            }

            // The header row alone is not written; any language row makes the table be written.
            if (questionnaireSettingsTable.Rows.Count > 1)
            {
                foreach (DataRow dr in questionnaireSettingsTable.Rows)
                    ExportDataRow(dr.ItemArray);
            }
        }

        /// <summary>
        /// Maps a stored choice order code to a pattern: 1 reverse, 2 permutation, 3 rotation,
        /// anything else none.
        /// </summary>
        private RandomizationPattern GetRandomizationPattern(int ccPattern)
        {
            RandomizationPattern result = RandomizationPattern.None;
            switch (ccPattern)
            {
                case 1:
                    result = RandomizationPattern.ReverseOrder;
                    break;
                case 2:
                    result = RandomizationPattern.Permutation;
                    break;
                case 3:
                    result = RandomizationPattern.Rotation;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Rotation type codes use their own mapping: 1 rotation, 2 permutation, 3 synchronized,
        /// anything else none.
        /// </summary>
        private RandomizationPattern GetRotationPattern(int ccRotation)
        {
            RandomizationPattern result = RandomizationPattern.None;
            switch (ccRotation)
            {
                case 1:
                    result = RandomizationPattern.Rotation;
                    break;
                case 2:
                    result = RandomizationPattern.Permutation;
                    break;
                case 3:
                    result = RandomizationPattern.Synchronized;
                    break;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Rewrites recalls in angle brackets into the target's square-bracket form; text without
        /// '&lt;' is returned unchanged.
        /// </summary>
        private string ConvertRecalls(string content)
        {
            if (content.IndexOf('<') != -1)
            {
                // The open end of an indexed choice comes first; for example "<Q5:2:O>" becomes
                // "[Q5.ChoiceByIndex(2).OpenEnd]" after all steps.
                content = Regex.Replace(content, @"<([^:]*)(\:)(\d+):O", "<$1.ChoiceByIndex($3).OpenEnd", RegexOptions.IgnoreCase);
                content = Regex.Replace(content, @"\:O\>", ".OpenEnd>", RegexOptions.IgnoreCase);
                // Remaining ":n" become "(n)", so "<Q5:2>" becomes "[Q5(2)]", and ":C>" marks the
                // code, so "<Q5:C>" becomes "[Q5.Code]".
                content = Regex.Replace(content, @"\:(\d+)", "($1)");
                content = Regex.Replace(content, @"\:C\>", ".Code>", RegexOptions.IgnoreCase);
                content = content.Replace('<', '[').Replace('>', ']');
            }
            return content;
        }

        private string ConvertToHtml(string content)
        {
            if (content == null) return string.Empty;
            // Recalls are converted before braces become angle brackets, so tags written with
            // braces are not taken for recalls.
            content = ConvertRecalls(content);
            // Line breaks become HTML line breaks and braces become angle brackets.
            content = content.Replace("\r\n", "<br/>");
            content = content.Replace('{', '<').Replace('}', '>');
            // Two backslashes, a zero and two word characters are replaced by the character with
            // that hexadecimal code; for example a "41" after them gives "A", and the two
            // characters must be hex digits.
            content = Regex.Replace(content, @"\\\\0(?<CHAR>\w{2})", match => Convert.ToString(Convert.ToChar(Convert.ToUInt32(match.Groups["CHAR"].Value, 16))));
            return content;
        }

        /// <summary>
        /// Writes one item row whose text may exceed the cell limit, carrying the rest in MORE
        /// rows.
        /// </summary>
        private void ExportRowContentForItem(string item, string name, string text, string type, string value, bool forText = true)
        {
            int count = 0;
            if (string.IsNullOrEmpty(text))
            {
                ExportDataRow(item, name, text, type, value);
                return;
            }
            // For example 70000 characters give parts of 32000, 32000 and 6000: the item row plus
            // two MORE rows, the extra text in the Text column or, when forText is false, in the
            // value column under the same name.
            foreach (var part in SplitInParts(text, MAX_CELL_CONTENT))
            {
                if (count++ == 0)
                    ExportDataRow(item, name, part, type, value);
                else
                {
                    if (forText)
                        ExportDataRow(KEY_MORE, string.Empty, part, string.Empty, string.Empty);
                    else
                        ExportDataRow(KEY_MORE, name, string.Empty, string.Empty, part);
                }
            }
        }

        /// <summary>
        /// Splits a string into parts of a specified maximum length.
        /// </summary>
        /// <param name="str">The string to be split.</param>
        /// <param name="maxLength">The maximum length of each part.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> that contains the parts of the original string.</returns>
        private IEnumerable<string> SplitInParts(string str, int maxLength)
        {
            for (int index = 0; index < str.Length; index += maxLength)
            {
                yield return str.Substring(index, Math.Min(maxLength, str.Length - index));
            }
        }

        /// <summary>
        /// Builds a translation table with Item, Property and Id columns plus one column per
        /// non-primary language, walking the selected questions and screens the same way Export
        /// does and writing each text once per language.
        /// </summary>
        public DataTable ExportTranslations(int surveyId, string userLanguage, IEnumerable<string> questions, out IEnumerable<string> exportedLanguages)
        {

            // A new table replaces the Export output, so a service instance holds only the result
            // of its last call.
            Initialize(surveyId, userLanguage);
            dataTable = new DataTable();

            DBQuestion currentScreenQuestion = null;
            // Without other languages the table has no columns or rows.
            if (languages.Count() > 0)
            {
                dataTable.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn("Item"),
                    new DataColumn("Property"),
                    new DataColumn("Id")
                });
                dataTable.Columns.AddRange(languages.Select(c => new DataColumn(c)).ToArray());
                // An empty or null question list means every question.
                foreach (var question in questionnaire.QuestionList.Where(q => questions == null || questions.Count() == 0 || questions.Contains(q.Alias)))
                {
                    // The open screen is also closed once a question lies past its last position,
                    // since a selection may leave out the screen's own last question.
                    if (currentScreen != null && questionnaire.GetQuestionByAlias(currentScreen.LastQuestion).Position < question.Position)
                        currentScreen = null;
                    // As in Export, later questions of an open grid screen are skipped because the
                    // screen's texts were written from its first question.
                    if (IsSingleQuestion)
                    {
                        if (currentScreen == null)
                            CheckIsScreen(question.Alias);

                        if (currentScreen is null || currentScreen.Type != ScreenTypes.Section)
                        {
                            ExtractQuestionType(question, currentScreen?.Type);
                            ApplyQuestionTranslationRow(question, "Text", null, lang => GetQuestionTitle(question, lang, null, currentScreen?.Type));
                            ApplyQuestionTranslationRow(question, "SHORT_TEXT", null, lang => ConvertToHtml(question.GetShortLabel(lang)), false);
                            if (IsSingleQuestion)
                                ApplyQuestionChoiceTexts(question);
                        }

                        if (IsScreenProcess)
                        {
                            if (currentScreen.Type == ScreenTypes.Section)
                                ApplyMultiScreenTexts(question);
                            else
                            {
                                currentScreenQuestion = questionnaire.GetQuestionByAlias(currentScreen.LastQuestion);
                                ApplyScreenTexts(question, currentScreenQuestion, currentScreen.Type);
                            }
                        }
                    }
                    if (currentScreen != null && currentScreen.LastQuestion.Equals(question.Alias))
                    {
                        currentScreen = null;
                    }
                    // Questions starting a procedure also get their shortcut label, one value per
                    // language.
                    if (IsShortcutQuestion(question))
                        CreateShortcutLabel(question);
                }
            }
            // The returned languages are the same deferred query the columns were built from.
            exportedLanguages = this.languages;
            return dataTable;
        }

        private bool IsShortcutQuestion(DBQuestion question)
        {
            return questionnaire.Procedures.Any(q => q.FirstQuestion == question.Alias);
        }

        /// <summary>
        /// Builds one row for a question property with one column per language, skipping blank
        /// texts; the row is kept if any language had text or applyEmptyRow is true.
        /// </summary>
        private void ApplyQuestionTranslationRow(DBQuestion question, string property, string id, Func<string, string> getText, bool applyEmptyRow = true)
        {
            var dr = dataTable.NewRow();
            var applyRow = false;
            dr["Item"] = question.Alias;
            // Property names are upper-cased unless they contain "LeftLabel".
            dr["Property"] = property.Contains("LeftLabel") ? property : property.ToUpper();
            dr["Id"] = id ?? string.Empty;
            foreach (var lang in this.languages)
            {
                var text = getText(lang);
                if (!string.IsNullOrWhiteSpace(text))
                {
                    applyRow = true;
                    dr[lang] = text;
                }
            }
            if (applyRow || applyEmptyRow)
                dataTable.Rows.Add(dr);
        }

        private void CreateShortcutLabel(DBQuestion question)
        {
            var dr = dataTable.NewRow();
            // Shortcut labels use a fixed Item value and the question alias as Id.
            dr["Item"] = "LOOK_&_FEEL";
            dr["Property"] = "Shortcut".ToUpper();
            dr["Id"] = question.Alias;
            foreach (var lang in this.languages)
            {
                dr[lang] = question.GetMessage(lang);
            }
            dataTable.Rows.Add(dr);
        }

        /// <summary>
        /// Writes one row per choice, with the choice code as Id; the key defaults to CHOICE, and
        /// grid columns pass "COLUMN_n_CHOICE".
        /// </summary>
        private void ApplyQuestionChoiceTexts(DBQuestion question, string key = KEY_CHOICE, bool useImages = false)
        {
            if (question.ChoiceCount > 0)
            {
                var choiceCodes = new List<string>();
                for (int i = 0; i < question.ChoiceCount; i++)
                {
                    choiceCodes.Add(question.GetChoiceCode(i));
                }
                choiceCodes.ForEach(choiceCode =>
                {
                    ApplyQuestionTranslationRow(question, key, choiceCode, lang =>
                    {
                        var text = ConvertToHtml(question.GetChoiceLabel(choiceCode, lang));
                        if (useImages)
                            text = (text.LastIndexOf(";") > 0 ? text.Substring(text.LastIndexOf(";") + 1) : string.Empty);
                        return text;
                    });
                });
            }
        }
        /// <summary>
        /// Mirrors ApplyMultiScreenSettings, writing texts instead of settings for each sub-screen
        /// of a section.
        /// </summary>
        private void ApplyMultiScreenTexts(DBQuestion question)
        {

            var first = 0;
            foreach (var ss in ScreenSettings.Screens)
            {
                if (!string.IsNullOrEmpty(ss.Questions))
                {
                    var questions = ss.Questions.Split(',');

                    // The first sub-screen starts with the question that opened the section; later
                    // ones start from their first alias that exists.
                    DBQuestion currentScreenQuestion = first++ == 0 ? question : null;
                    if (questions.Length > 0)
                    {
                        for (var i = 0; i < questions.Length; i++)
                        {
                            if (currentScreenQuestion == null && (currentScreenQuestion = questionnaire.GetQuestionByAlias(questions[i])) == null)
                            {
                                continue;
                            }
                            ExtractQuestionType(currentScreenQuestion, ss.Type);
                            ApplyQuestionTranslationRow(currentScreenQuestion, "Text".ToUpper(), null, lang => GetQuestionTitle(currentScreenQuestion, lang, ss.Type is ScreenTypes.Text or ScreenTypes.Template5 or ScreenTypes.Grid ? null : ss, ss.Type), true);
                            if (ss.Type is ScreenTypes.Text or ScreenTypes.Template5 or ScreenTypes.Grid)
                            {
                                ApplyQuestionChoiceTexts(currentScreenQuestion);
                            }
                            else
                            {
                                // As in ApplyMultiScreenSettings, this is the last question of the
                                // list, and texts for the whole range are written at once.
                                var last = questionnaire.GetQuestionByIndex(currentScreenQuestion.Position + questions.Length - 2);
                                ApplyScreenTexts(currentScreenQuestion, last, ss.Type, ss);
                                //force loop end, the screen settings already iterates to last question
                                i = questions.Length;
                            }
                            currentScreenQuestion = null;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Dispatches on the type set by ExtractQuestionType, with the screen's first settings
        /// entry used when none is passed.
        /// </summary>
        private void ApplyScreenTexts(DBQuestion startQuestion, DBQuestion endQuestion, int currentScreenType, ScreenSettingProperties ssp = null)
        {
            ssp ??= ScreenSettings.Screens.FirstOrDefault();
            switch (currentQuestionType)
            {
                case "HybridGrid":
                    ApplyHybridGridTexts(startQuestion, endQuestion, currentScreenType, ssp);
                    break;
                case "ChoiceGrid":
                    ApplyChoiceGridTexts(startQuestion, endQuestion, currentScreenType, ssp);
                    break;
                case "RunningTotal":
                    ApplyRunningTotalTexts(startQuestion, endQuestion, currentScreenType, ssp);
                    break;
                case "CardSort":
                    ApplyCardSortTexts(startQuestion, endQuestion, ssp);
                    break;
                case "DragDropRanking":
                    ApplyQuestionChoiceTexts(startQuestion, useImages: true);
                    break;
            }
        }

        private void ApplyHybridGridTexts(DBQuestion startQuestion, DBQuestion endQuestion, int currentScreenType, ScreenSettingProperties ssp)
        {
            if (ssp is not null)
            {
                var rowIndex = 1;
                // Rows are numbered from 1; with a label row the section title takes row 1 and the
                // question rows start at 2.
                var hasLabelRow = currentScreenType == ScreenTypes.HybridOpenParallel || ssp.SectionRow is not null;
                
                if (hasLabelRow)
                {
                    //Section title
                    ApplyQuestionTranslationRow(startQuestion, string.Format("ROW_{0}_{1}", rowIndex, "LeftLabel"), null, lang => currentScreenType != ScreenTypes.HybridOpenParallel ? ConvertToHtml(ssp.GetTranslations(lang).Title) : string.Empty);
                    rowIndex++;
                }

                // Column labels use the questions of the first row, long labels for
                // HybridOpenListBoxOrientation and short labels otherwise.
                for (int i = 0; i != ssp.QuestionsPerRow; i++)
                {
                    var titleQuestion = questionnaire.GetQuestionByIndex(i + startQuestion.Position - 1);
                    if (hasLabelRow)
                    {
                        //Labels title (header & footers)
                        ApplyQuestionTranslationRow(startQuestion, string.Format("ROW_1_{0}_{1}", "Labels", i + 1), null, lang => (ConvertToHtml(currentScreenType == ScreenTypes.HybridOpenListBoxOrientation ? titleQuestion.GetLongLabel(lang) : titleQuestion.GetShortLabel(lang))));
                    }
                }

                if (endQuestion != null && startQuestion.Position <= endQuestion.Position)
                {
                    //Row questions
                    ExportGridRowTexts(startQuestion, endQuestion, ssp, currentScreenType, rowIndex);
                }

                //Question grid columns
                ExportGridColumnTexts(startQuestion, ssp, currentScreenType);
            }
        }

        /// <summary>
        /// The screen title is always row 1, so question rows start at 2.
        /// </summary>
        private void ApplyChoiceGridTexts(DBQuestion startQuestion, DBQuestion endQuestion, int currentScreenType, ScreenSettingProperties ssp)
        {
            if (ssp != null)
            {
                var rowIndex = 1;
                //Section title
                ApplyQuestionTranslationRow(startQuestion, string.Format("ROW_{0}_{1}", rowIndex, "LeftLabel"), null, lang => ConvertToHtml(ssp.GetTranslations(lang).Title));
                rowIndex++;

                if (endQuestion != null && startQuestion.Position <= endQuestion.Position)
                {
                    //Row questions
                    ExportGridRowTexts(startQuestion, endQuestion, ssp, currentScreenType, rowIndex);
                }

                //Question grid columns
                ExportGridColumnTexts(startQuestion, ssp, currentScreenType);
            }
        }

        /// <summary>
        /// The total label gets its own property, and question rows start at row 1.
        /// </summary>
        private void ApplyRunningTotalTexts(DBQuestion startQuestion, DBQuestion endQuestion, int currentScreenType, ScreenSettingProperties ssp)
        {
            if (ssp != null)
            {
                ApplyQuestionTranslationRow(startQuestion, "TotalRowLabel", null, lang => ConvertToHtml(ssp.GetTranslations(lang).TotalLabel));
                if (endQuestion != null && startQuestion.Position <= endQuestion.Position)
                {
                    ExportGridRowTexts(startQuestion, endQuestion, ssp, currentScreenType, 1);
                }

                ExportGridColumnTexts(startQuestion, ssp, currentScreenType);
            }
        }

        /// <summary>
        /// Writes the shared choice texts, then per card optional text, image and group rows keyed
        /// by the card's alias, all under the start question's Item.
        /// </summary>
        private void ApplyCardSortTexts(DBQuestion startQuestion, DBQuestion endQuestion, ScreenSettingProperties ssp)
        {
            if (ssp != null)
            {
                ApplyQuestionChoiceTexts(startQuestion);

                for (var i = startQuestion.Position; i <= endQuestion.Position; i++)
                {
                    currentScreen.GetText(language);
                    DBQuestion loopQuestion = i == startQuestion.Position ? startQuestion : questionnaire.GetQuestionByIndex(i - 1);
                    ApplyQuestionTranslationRow(startQuestion, string.Format("VARIABLE_{0}_Text", loopQuestion.Alias), null, lang => ConvertToHtml(ssp.GetTranslations(lang).CardValues.FirstOrDefault(x => x.Key.Equals($"TEXT_{loopQuestion.Alias}", StringComparison.OrdinalIgnoreCase)).Value), false);
                    ApplyQuestionTranslationRow(startQuestion, string.Format("VARIABLE_{0}_ImageUrl", loopQuestion.Alias), null, lang => ConvertToHtml(ssp.GetTranslations(lang).CardValues.FirstOrDefault(x => x.Key.Equals($"IMAGE_{loopQuestion.Alias}", StringComparison.OrdinalIgnoreCase)).Value), false);
                    ApplyQuestionTranslationRow(startQuestion, string.Format("VARIABLE_{0}_Group", loopQuestion.Alias), null, lang => ConvertToHtml(ssp.GetTranslations(lang).CardValues.FirstOrDefault(x => x.Key.Equals($"GROUP_{loopQuestion.Alias}", StringComparison.OrdinalIgnoreCase)).Value), false);
                }
            }
        }

        /// <summary>
        /// Groups questions into rows the same way as ExportGridRows and writes one LeftLabel per
        /// row; for example two fields per row over four questions from rowIndex 2 gives
        /// ROW_2_LeftLabel and ROW_3_LeftLabel.
        /// </summary>
        private void ExportGridRowTexts(DBQuestion startQuestion, DBQuestion endQuestion, ScreenSettingProperties ssp, int currentScreenType, int rowIndex)
        {
            var fieldCounter = 0;
            Func<string, string> applyLabelRow = null;

            for (var i = startQuestion.Position; i <= endQuestion.Position; i++)
            {
                var loopQuestion = i == startQuestion.Position ? startQuestion : questionnaire.GetQuestionByIndex(i - 1);

                // The label is captured from the row's first question and written when the row
                // closes.
                if (fieldCounter == 0)
                {
                    //Get left label texts
                    applyLabelRow = lang => ConvertToHtml(currentScreenType == ScreenTypes.ChoiceParallel ||
                        currentScreenType == ScreenTypes.ChoiceVariableChoicesStacked ||
                        currentScreenType == ScreenTypes.HybridOpenListBoxOrientation ?
                        loopQuestion.GetShortLabel(lang) : loopQuestion.GetLongLabel(lang));
                }

                // A row closes when full, at the last question, or on every question for choice
                // grids.
                if (++fieldCounter == ssp.QuestionsPerRow || i == endQuestion.Position || currentQuestionType == "ChoiceGrid")
                {
                    //Export row questions texts
                    ApplyQuestionTranslationRow(startQuestion, string.Format("ROW_{0}_{1}", rowIndex, "LeftLabel"), null, applyLabelRow);
                    rowIndex++;
                    fieldCounter = 0;
                }
            }
        }

        private void ExportGridColumnTexts(DBQuestion question, ScreenSettingProperties ssp, int currentScreenType)
        {
            for (int i = 0; i < ssp.QuestionsPerRow; i++)
            {
                // Column i uses the question at position start + i, or the start question when
                // there is one field per row.
                DBQuestion loopQuestion = ssp.QuestionsPerRow == 1 || i == 0 ? question : questionnaire.GetQuestionByIndex(question.Position - 1 + i);
                if (loopQuestion != null)
                {
                    if (question.ChoiceCount > 0)
                    {
                        ApplyQuestionChoiceTexts(loopQuestion, string.Format("COLUMN_{0}_{1}", i + 1, KEY_CHOICE));

                        // As in ExportGridColumns, a choice grid not shown as a list box treats
                        // each choice as a column, so the index jumps past them.
                        if (currentQuestionType == "ChoiceGrid" && !ssp.DisplayChoicesAsListBox)
                            i += question.ChoiceCount;
                    }
                }
            }
        }

        private string BoolToYesNo(bool value)
        {
            return value ? "Yes" : "No";
        }
    }
}
