/*
 * Holds the string keys for web control settings, some fixed values those settings take, and the
 * names of question types and question type groups. The constants are loosely grouped:
 * questionnaire flags, actions, validation, open ends, randomization, elimination, display
 * options, grid axes, question types and component options. Several constants in different groups
 * hold the same string, so a value alone does not say which group a stored setting came from; the
 * context where it is read decides. Because these are const fields, referencing code receives the
 * literal text at compile time.
 */
using System;
using System.Linq;

namespace Torrira.Business.Acuity
{
    /// <summary>
    /// Being static, the class cannot be instantiated and only holds names. Const values are copied
    /// into every assembly that uses them, so an edited string reaches another assembly only after
    /// that assembly is rebuilt. Text written earlier under the old string no longer matches the
    /// edited constant.
    /// </summary>
    public static class WebControlSettings
    {
        #region CONSTANTS

        public const string AUTO_PAGE_BREAK = "AutoPageBreak";
        /// <summary>
        /// Same text as QUESTION_TYPE_DESCRIPTION, so "Description" is both a settings key and a
        /// question type name.
        /// </summary>
        public const string DESCRIPTION = "Description";
        public const string DISPLAY_SHORTCUTS = "DisplayShortcuts";
        public const string ENABLE_LOOPING = "EnableLooping";
        public const string USE_DEFAULT_THEME = "UseDefaultTheme";
        public const string MAX_LOOP_SIZE = "MaxLoopSize";

        //Action keys
        public const string ACTION_CONDITION = "Condition";
        public const string ACTION_EXECUTIONCONDITION = "ExecutionCondition";
        public const string ACTION_FORMULA = "Formula";



        //Misc generic keys
        public const string TYPE = "Type";
        /// <summary>
        /// "Default" is a different key from DEFAULT_VALUE ("DefaultValue") further down; the two
        /// are not interchangeable strings.
        /// </summary>
        public const string DEFAULT = "Default";
        public const string FIXED = "Fixed";
        public const string EXCLUSIVE = "Exclusive";
        public const string MAX_ANSWER_LENGTH = "MaxAnswerLength";
        public const string CONTROL_WIDTH = "ControlWidth";
        /// <summary>
        /// "Width" is also the text of GRID_COLUMN_WIDTH, so both constants address the same key
        /// string.
        /// </summary>
        public const string WIDTH = "Width";
        public const string HEIGHT = "Height";
        public const string CHOICE_WIDTH = "ChoiceWidth";
        public const string CHOICE_HEIGHT = "ChoiceHeight";
        public const string MAX_CODED_ANSWERS = "MaxCodedAnswers";
        public const string ANSWER_CODE = "AnswerCode";
        /// <summary>
        /// The special-answer code keys do not repeat their constant names: NA is stored as
        /// "NotApplicableCode" and DONT_KNOW as "DoNotKnowCode".
        /// </summary>
        public const string ANSWER_CODE_NA = "NotApplicableCode";
        public const string ANSWER_CODE_REFUSAL = "RefusalCode";
        public const string ANSWER_CODE_DONT_KNOW = "DoNotKnowCode";
        public const string ENFORCE_VALIDATION = "EnforceValidation";

        //Validation
        public const string MIN_VALUE = "MinValue";
        public const string MAX_VALUE = "MaxValue";
        public const string DEFAULT_VALUE = "DefaultValue";
        public const string LEFT_LABEL = "LeftLabel";
        public const string RIGHT_LABEL = "RightLabel";
        public const string IMAGE_URL = "ImageUrl";
        public const string COLOR = "Color";
        public const string ANSWER_REQUIRED = "AnswerRequired";
        public const string SHORT_TEXT = "ShortText";
        /// <summary>
        /// Differs from SHORT_TEXT ("ShortText") in case and punctuation, so the two constants are
        /// different strings and cannot stand in for each other.
        /// </summary>
        public const string SHORT_TEXT_TRANSLATION = "SHORT_TEXT";
        public const string ACTIVE = "Active";
        public const string GROUP_LABEL = "GroupLabel";
        public const string GROUP = "Group";
        public const string STATUS = "Status";
        public const string PANEL = "Panel";
        public const string VISIBLE = "Visible";
        public const string CONTENT = "Content";
        public const string IMAGE_WIDTH = "ImageWidth";
        public const string IMAGE_HEIGHT = "ImageHeight";
        public const string USE_SAME_CHOICES_AS = "UseSameChoicesAs";
        public const string FILTER = "Filter";
        public const string COLUMN_FILTERS = "ColumnFilters";
        public const string COLUMN_NAME = "ColumnName";
        /// <summary>
        /// Same text as QUESTION_TYPE_LOOKUP_TABLE, so "LookupTable" serves both as a settings key
        /// and as a question type name.
        /// </summary>
        public const string LOOKUP_TABLE = "LookupTable";
        public const string PAGE_SIZE = "PageSize";
        public const string SEARCHABLE = "Searchable";
        public const string SORT_COLUMN = "SortColumn";
        public const string SORT_DIRECTION = "SortDirection";
        /// <summary>
        /// Holds "InternalId", whose text does not repeat its constant's name as most keys here do.
        /// </summary>
        public const string LOOKUP_TABLE_INTERNAL_COLUMN_NAME = "InternalId";
        public const string OPENEND_ANSWER_CODE = "OpenEndAnswerCode";

        //OpenEnd keys
        public const string OPENEND_ENFORCED = "EnforceOpenEnd";
        public const string OPENEND_DISPLAYWHENSELECTED = "DisplayOpenEndOnlyWhenSelected";
        public const string OPENEND_HEIGHT = "OpenEndHeight";
        /// <summary>
        /// Word order is swapped in the value: the key text is "MaxOpenEndLength", not
        /// "OpenEndMaxLength".
        /// </summary>
        public const string OPENEND_MAXLENGTH = "MaxOpenEndLength";
        public const string OPENEND_TYPE = "OpenEndType";
        public const string OPENEND_VARIABLE = "OpenEndVariable";
        public const string OPENEND_WIDTH = "OpenEndWidth";

        //Misc LayoutSettings keys
        public const string VARIABLE_RANDOMIZATION_PATTERN = "VariableRandomizationPattern";
        /// <summary>
        /// The variable, row and column randomization keys abbreviate to "Sync" (for example
        /// "VariableRandomizationSyncQuestionId"). The common
        /// RANDOMIZATION_SYNCHRONIZED_QUESTION_ID spells out "Synchronized". Copy the exact text of
        /// the matching sibling when adding another randomization key.
        /// </summary>
        public const string VARIABLE_RANDOMIZATION_GROUP_COUNT = "VariableRandomizationGroupCount";
        public const string VARIABLE_RANDOMIZATION_SYNCHRONIZED_QUESTION_ID = "VariableRandomizationSyncQuestionId";
        public const string CUSTOM_ERROR_MESSAGE = "CustomErrorMessage";

        public const string MULTI_LINE = "MultiLine";

        /// <summary>
        /// The text "LOOK_&amp;_FEEL" uses capitals, underscores and an ampersand, unlike the
        /// Pascal-case keys around it, and must be written exactly as given.
        /// </summary>
        public const string KEY_LOOK_AND_FEEL = "LOOK_&_FEEL";

        //Common shared keys
        public const string Shortcut = "Shortcut";
        /// <summary>
        /// Shortcut, just above, is the only constant here with a Pascal-case name. Its text
        /// "Shortcut" is distinct from DISPLAY_SHORTCUTS ("DisplayShortcuts").
        /// </summary>
        public const string DISPLAY_ORDER = "DisplayOrder";
        public const string NUMBER_OF_COLUMNS = "NumberOfColumns";
        public const string RANDOMIZATION_PATTERN = "RandomizationPattern";
        /// <summary>
        /// Spelled "Synchronized" in full, unlike the variable, row and column variants, which use
        /// "Sync".
        /// </summary>
        public const string RANDOMIZATION_SYNCHRONIZED_QUESTION_ID = "RandomizationSynchronizedQuestionId";
        public const string RANDOMIZATION_GROUP_COUNT = "RandomizationGroupCount";

        //Elimination keys
        public const string ELIMINATE_CHOICES_VARIABLES_ANSWERED = "EliminateChoicesIfVariablesAnswered";
        public const string ELIMINATE_CHOICES_VARIABLES_NOT_ANSWERED = "EliminateChoicesIfVariablesNotAnswered";
        /// <summary>
        /// The row and column counterparts in the translation group drop the "Fields" suffix:
        /// "RowEliminationExcluded" and "ColumnEliminationExcluded".
        /// </summary>
        public const string ELIMINATE_CHOICES_EXCLUDED_FIELDS = "EliminationExcludedFields";


        public const string MAX_ALLOWED_ANSWERS = "MaxAllowedAnswers";
        public const string MIN_REQUIRED_ANSWERS = "MinRequiredAnswers";

        public const string ON_HOVER_ZOOM = "OnHoverZoom";
        public const string ON_HOVER_HIGHLIGHT_COLOR = "OnHoverHighlightColor";

        public const string SHOW_CHOICE_TEXT = "ShowChoiceText";
        /// <summary>
        /// "No" is also the text of SHOW_CURRENT_VALUE_NO, and "Top" and "Bottom" recur as
        /// SHOW_CURRENT_VALUE_TOP and SHOW_CURRENT_VALUE_BOTTOM. These strings are values stored
        /// under a key, not keys themselves.
        /// </summary>
        public const string SHOW_CHOICE_TEXT_NO = "No";
        public const string SHOW_CHOICE_TEXT_TOP = "Top";
        public const string SHOW_CHOICE_TEXT_BOTTOM = "Bottom";

        public const string CASE_MODE = "CaseMode";
        public const string VALIDATION_MASK = "ValidationMask";
        public const string NUMBER_OF_DECIMALS = "NumberOfDecimals";
        public const string AUTO_FORMATTING = "AutoFormatting";
        /// <summary>
        /// TYPE_DATE_TIME is "DateTime". That differs from the question type name
        /// QUESTION_TYPE_DATE_TIME, which is "DateTimeAnswer".
        /// </summary>
        public const string TYPE_DATE_TIME = "DateTime";
        public const string TYPE_DATE = "Date";
        public const string TYPE_YEAR = "Year";
        public const string TYPE_MONTH = "Month";
        public const string TYPE_DAY = "Day";
        public const string TYPE_TIME = "Time";
        /// <summary>
        /// The hour and minute values are plural ("Hours", "Minutes"), while the year, month and
        /// day values are singular.
        /// </summary>
        public const string TYPE_HOUR = "Hours";
        public const string TYPE_MINUTE = "Minutes";
        public const string DATE_FORMAT = "DateFormat";
        public const string TIME_FORMAT = "TimeFormat";
        public const string DISPLAY_OPTIONS = "DisplayOptions";
        public const string DISPLAY_TEXTBOX = "DisplayTextBox";
        public const string DISPLAY_CALENDAR = "DisplayCalendar";
        public const string DISPLAY_SEPARATE_PARTS = "DisplaySeparateParts";

        public const string TYPE_DISCRETE = "Discrete";
        public const string TYPE_CONTINUOUS = "Continuous";
        public const string SHOW_CURRENT_VALUE = "ShowCurrentValue";
        public const string SHOW_CURRENT_VALUE_NO = "No";
        public const string SHOW_CURRENT_VALUE_LEFT = "Left";
        public const string SHOW_CURRENT_VALUE_RIGHT = "Right";
        public const string SHOW_CURRENT_VALUE_TOP = "Top";
        public const string SHOW_CURRENT_VALUE_BOTTOM = "Bottom";
        /// <summary>
        /// "FollowBottom" and "FollowRight" have no counterpart among the SHOW_CHOICE_TEXT values.
        /// The other five current-value positions reuse strings found elsewhere in this class.
        /// </summary>
        public const string SHOW_CURRENT_VALUE_FOLLOW_BOTTOM = "FollowBottom";
        public const string SHOW_CURRENT_VALUE_FOLLOW_RIGHT = "FollowRight";
        public const string STYLE_ID = "StyleId";
        public const string DISPLAY_NO_ANSWER = "DisplayNoAnswer";
        public const string NO_ANSWER_LABEL = "NoAnswerLabel";
        public const string NO_ANSWER_VALUE = "NoAnswerValue";
        public const string SELECT_VALUE_LABEL = "SelectValueLabel";

        public const string CURSOR_POSITION = "CursorPosition";
        /// <summary>
        /// "Left" and "Right" also appear as SHOW_CURRENT_VALUE_LEFT and SHOW_CURRENT_VALUE_RIGHT,
        /// and "Middle" only here.
        /// </summary>
        public const string CURSOR_POSITION_LEFT = "Left";
        public const string CURSOR_POSITION_MIDDLE = "Middle";
        public const string CURSOR_POSITION_RIGHT = "Right";
        public const string CURSOR_POSITION_HIDDEN = "Hidden";
        /// <summary>
        /// HIDE_CURSOR is its own key, "HideCursor", separate from the CURSOR_POSITION_HIDDEN value
        /// "Hidden".
        /// </summary>
        public const string HIDE_CURSOR = "HideCursor";

        public const string CARD_SETTINGS = "CardSettings";
        public const string CARD_LABELS = "CardLabels";
        public const string CARD_GROUP_LABELS = "CardGroupLabels";
        public const string CHOICE_COLOR = "ChoiceColor";
        public const string CARD_COLOR = "CardColor";
        public const string STACK_CARDS = "StackCards";

        public const string AREA_SETTINGS = "AreaSettings";
        public const string HIGHLIGHT_COLOR = "HighlightColor";
        public const string HIGHLIGHT_OPACITY = "HighlightOpacity";

        //Begin Translation

        public const string REPEAT_HEADERS = "RepeatHeader";
        /// <summary>
        /// The column and row elimination keys mirror the choice elimination keys above, with a
        /// "Column" or "Row" prefix. The answered and not-answered variants keep the "Variables"
        /// word.
        /// </summary>
        public const string COLUMN_ELIMINATION_IF_ANSWERED = "ColumnEliminationIfVariablesAnswered";
        public const string COLUMN_ELIMINATION_IF_NOT_ANSWERED = "ColumnEliminationIfVariablesNotAnswered";
        public const string COLUMN_ELIMINATION_EXCLUDED = "ColumnEliminationExcluded";
        public const string ROW_ELIMINATION_IF_ANSWERED = "RowEliminationIfVariablesAnswered";
        public const string ROW_ELIMINATION_IF_NOT_ANSWERED = "RowEliminationIfVariablesNotAnswered";
        public const string ROW_ELIMINATION_EXCLUDED = "RowEliminationExcluded";
        public const string COLUMN_SETTINGS = "ColumnSettings";
        public const string COLUMN_TRANSLATABLE_SETTINGS = "ColumnTranslatableSettings";
        public const string ROW_SETTINGS = "RowSettings";
        public const string ROW_TRANSLATABLE_SETTINGS = "RowTranslatableSettings";
        public const string CELL_SETTINGS = "CellSettings";
        /// <summary>
        /// The key text is "NumberOfRowPerPage", with singular "Row", not the "RowsPerPage" the
        /// constant name suggests.
        /// </summary>
        public const string ROWS_PER_PAGE = "NumberOfRowPerPage";
        public const string ROW_RANDOMIZATION_PATTERN = "RowRandomizationPattern";
        public const string ROW_RANDOMIZATION_GROUP_COUNT = "RowRandomizationGroupCount";
        public const string ROW_RANDOMIZATION_SYNCHRONIZED_QUESTION_ID = "RowRandomizationSyncQuestionId";

        public const string COLUMN_RANDOMIZATION_PATTERN = "ColumnRandomizationPattern";
        public const string COLUMN_RANDOMIZATION_GROUP_COUNT = "ColumnRandomizationGroupCount";
        public const string COLUMN_RANDOMIZATION_SYNCHRONIZED_QUESTION_ID = "ColumnRandomizationSyncQuestionId";
        public const string INVERSE_RENDERING = "InverseRendering";
        public const string ENABLE_AXIS_HIGHLIGHTING = "EnableAxisHighlighting";
        public const string ENABLE_AXIS_SELECTION = "EnableAxisSelection";
        public const string GRID_DEFAULT_COLUMNS_WIDTH = "DefaultColumnsWidth";
        public const string GRID_FIRST_COLUMN_WIDTH = "FirstColumnWidth";


        /// <summary>
        /// Axis keys use short generic text such as "Position" and "HideIf". They are only distinct
        /// from other keys where they are looked up in axis settings.
        /// </summary>
        public const string GRID_AXIS_POSITION = "Position";
        public const string GRID_AXIS_HIDEIF = "HideIf";
        public const string GRID_ROW_OPENEND = "OpenEnd";
        /// <summary>
        /// Same "OpenEnd" text as GRID_ROW_OPENEND, so the two constants address one key string.
        /// </summary>
        public const string GRID_CHOICE_OPENEND = "OpenEnd";
        public const string GRID_AXIS_TRANSLATABLE_SETTINGS = "AxisTranslatableSettings";
        public const string GRID_ROW_OPENEND_LABEL = "OpenEndRowLabel";
        /// <summary>
        /// The cell background colour key is stored as "WebColor".
        /// </summary>
        public const string GRID_CELL_BACKGROUND_COLOR = "WebColor";

        public const string GRID_ROW_TYPE = "RowType";
        public const string GRID_ROW_VARIABLE_IDS = "VariableIds";
        public const string GRID_ROW_VARIABLE_NAMES = "VariableNames";
        public const string GRID_ROW_LABELS = "Labels";
        public const string GRID_ROW_MERGE_CELLS = "MergeCells";
        public const string GRID_ROW_MERGE_LEFT_LABEL = "MergeLeftLabel";
        public const string GRID_ROW_MERGE_RIGHT_LABEL = "MergeRightLabel";
        public const string GRID_ROW_USE_CHOICE_TEXTS = "UseChoiceTexts";
        public const string GRID_COLUMN_OPENEND_LABEL = "OpenEndColumnLabel";
        public const string GRID_COLUMN_TYPE = "ColumnType";
        /// <summary>
        /// Same "Width" text as WIDTH.
        /// </summary>
        public const string GRID_COLUMN_WIDTH = "Width";
        public const string GRID_COLUMN_TYPE_SETTINGS = "TypeSettings";
        public const string COLUMN_NAMES = "ColumnNames";
        public const string ROW_LEFT_LABELS = "RowLeftLabels";

        public const string ROW_RIGHT_LABELS = "RowRightLabels";
        public const string ROW_LEFT_LABELS_HEADER = "RowLeftLabelsHeader";
        public const string CHOICE_ROW_LEFT_LABELS_HEADER = "ChoiceRowLeftLabelsHeader";
        /// <summary>
        /// Stored as "RandomizationDisabled", with no "Grid" prefix in the text.
        /// </summary>
        public const string GRID_RANDOMIZATION_DISABLED = "RandomizationDisabled";
        //End Translation

        public const string MSG_INVALID_LOWER_BOUND = "LowerBoundNotFulfilledMessage";
        public const string MSG_INVALID_UPPER_BOUND = "UpperBoundNotFulfilledMessage";

        /// <summary>
        /// Stored as "TotalRowLabel", without the "Left" found in the constant name.
        /// </summary>
        public const string TOTAL_ROW_LEFT_LABEL = "TotalRowLabel";

        public const string QUESTION_TYPE_GROUP_TEXT = "TextTypes";
        public const string QUESTION_TYPE_GROUP_CHOICE = "ChoiceTypes";
        public const string QUESTION_TYPE_GROUP_GRID = "GridTypes";
        public const string QUESTION_TYPE_GROUP_ADVANCED = "AdvancedTypes";
        public const string QUESTION_TYPE_GROUP_SYSTEM = "SystemTypes";

        //Basic Question Types
        public const string QUESTION_TYPE_AUTO_COMPLETE = "AutoComplete";
        public const string QUESTION_TYPE_CHECK_BOX = "CheckBox";
        /// <summary>
        /// Same text as CONTROL_TYPE_DROP_DOWN, so "DropDownList" names both a question type and a
        /// drilldown control type.
        /// </summary>
        public const string QUESTION_TYPE_DROP_DOWN = "DropDownList";
        public const string QUESTION_TYPE_IMAGE_SELECTOR = "ImageSelector";
        public const string QUESTION_TYPE_IMAGE_AREA_SELECTOR = "ImageAreaSelector";
        public const string QUESTION_TYPE_RADIO_BUTTON = "RadioButton";
        public const string QUESTION_TYPE_SLIDER = "Slider";
        /// <summary>
        /// The five typed-entry question types end in "Answer", which sets "DateTimeAnswer" apart
        /// from the TYPE_DATE_TIME value "DateTime".
        /// </summary>
        public const string QUESTION_TYPE_DATE_TIME = "DateTimeAnswer";
        public const string QUESTION_TYPE_EMAIL = "EmailAddressAnswer";
        public const string QUESTION_TYPE_NUMERIC = "NumericAnswer";
        public const string QUESTION_TYPE_OPEN_END = "OpenEndAnswer";
        public const string QUESTION_TYPE_TEXT = "TextAnswer";

        //Advanced Question Types
        public const string QUESTION_TYPE_CARD_SORT = "CardSort";
        public const string QUESTION_TYPE_CUSTOM = "CustomQuestion";
        public const string QUESTION_TYPE_DRAG_DROP_RANKING = "DragDropRanking";
        public const string QUESTION_TYPE_DRILLDOWN = "DrillDown";
        public const string QUESTION_TYPE_IMAGE_AREA_EVALUATOR = "ImageAreaEvaluator";
        /// <summary>
        /// Same text as the LOOKUP_TABLE settings key.
        /// </summary>
        public const string QUESTION_TYPE_LOOKUP_TABLE = "LookupTable";
        public const string QUESTION_TYPE_FILE_UPLOAD = "FileUpload";

        //Grid Question Types
        public const string QUESTION_TYPE_CHOICE_GRID = "ChoiceGrid";
        public const string QUESTION_TYPE_HYBRID_GRID = "HybridGrid";
        public const string QUESTION_TYPE_IMAGE_CHOICE_GRID = "ImageChoiceGrid";
        public const string QUESTION_TYPE_STAR_RATING_GRID = "StarRatingGrid";
        /// <summary>
        /// The total grid's type name is "RunningTotal", not the constant's own wording.
        /// </summary>
        public const string QUESTION_TYPE_TOTAL_GRID = "RunningTotal";

        //Special question types
        public const string QUESTION_TYPE_NET_PROMOTER = "NetPromoter";
        /// <summary>
        /// Same text as DESCRIPTION, the settings key.
        /// </summary>
        public const string QUESTION_TYPE_DESCRIPTION = "Description";
        public const string QUESTION_TYPE_RESPONDENT_EMAIL = "RespondentEmail";
        public const string QUESTION_TYPE_RESPONDENT_LANGUAGE = "RespondentLanguage";
        public const string QUESTION_TYPE_RESPONDENT_METADATA = "RespondentMetaData";
        public const string QUESTION_TYPE_RESPONDENT_TIMEZONE = "RespondentTimeZone";

        //Choiceless
        public const string DISABLE_COLUMNS = "DisableColumns";

        //master details
        public const string SELECTED_IMAGE_URL = "SelectedImageUrl";
        public const string HIGHLIGHTED_IMAGE_URL = "HighlightedImageUrl";

        //Rating grid
        public const string STAR_CLEAR_RATING_IMAGE_URL = "ClearRatingUrl";
        public const string STAR_CLEAR_RATING_HOVER_IMAGE_URL = "ClearRatingHoverImageUrl";
        /// <summary>
        /// Stored as "SplitStarIn".
        /// </summary>
        public const string STAR_SPLIT_PARTS = "SplitStarIn";

        //Y/N drilldown
        public const string CONTROL_TYPE = "ControlType";
        /// <summary>
        /// The control type values reuse the question type strings "RadioButton" and
        /// "DropDownList", so the same text means a control type here and a question type
        /// elsewhere.
        /// </summary>
        public const string CONTROL_TYPE_RADIO_BUTTON = "RadioButton";
        public const string CONTROL_TYPE_DROP_DOWN = "DropDownList";
        public const string INVALID_AS_OPENEND = "InvalidAsOpenEnd";
        public const string SHOW_DROP_DOWN = "ShowDropDown";

        //Autocomplete multi
        public const string MIN_SEARCH_LENGTH = "MinSearchLength";
        /// <summary>
        /// "MaxResults" is the component key. THEME_TEXT_AUTO_COMPLETE_MAX_RESULTS is the separate
        /// string "AutoCompleteMaxResults".
        /// </summary>
        public const string MAX_RESULTS = "MaxResults";

        //Loop
        public const string BLOCK = "Block";

        //Metadata response
        public const string DATA_NAME = "DataName";
        /// <summary>
        /// The value writes JSON in capitals: "JSONDefinition".
        /// </summary>
        public const string JSON_DEFINITION = "JSONDefinition";

        //Reference Distribution
        public const string VALUE = "Value";
        public const string VALUE_TYPE = "ValueType";
        public const string VARIABLE = "Variable";

        /// <summary>
        /// Same "Value" text as VALUE in the reference distribution group.
        /// </summary>
        public const string SELECTION_VALUE = "Value";
        public const string SELECTION_INCLUSION_FORMULA = "InclusionFormula";
        public const string SELECTION_PRIORITY = "Priority";
        public const string SELECTION_SCORE_FORMULA = "ScoreFormula";
        public const string SELECTION_VARIABLE_NAME = "VariableName";
        public const string SELECTION_MENTION = "Mention";

        //Lookup Table Component
        public const string NAME = "Name";
        /// <summary>
        /// "Text" is generic and can collide with the same word used under other keys; read it in
        /// the lookup table context.
        /// </summary>
        public const string TEXT = "Text";

        //Card Sort Component
        public const string CHOICE_LIST_COLOR = "ChoiceListColor";
        /// <summary>
        /// The card sort colour keys are distinct from CHOICE_COLOR and CARD_COLOR in the card
        /// settings group.
        /// </summary>
        public const string ANSWER_LIST_COLOR = "AnswerListColor";

        //File Upload component
        public const string MAX_FILE_SIZE = "MaxFileSize";
        /// <summary>
        /// The file upload limits are plain key strings; the class defines no units or defaults for
        /// them.
        /// </summary>
        public const string ACCEPTED_FILE_TYPES = "AcceptedFileTypes";

        // NPS specific setting
        public const string PROMOTERS = "Promoters";
        /// <summary>
        /// "Promoters" and "Detractors" are the only keys for the NPS question type in this class.
        /// </summary>
        public const string DETRACTORS = "Detractors";

        // Theme text
        public const string THEME_TEXT_FILE_UPLOAD_CLEAR = "FileUploadClear";
        /// <summary>
        /// The theme text keys are prefixed with their component ("FileUpload", "AutoComplete") so
        /// they do not collide with component setting keys.
        /// </summary>
        public const string THEME_TEXT_AUTO_COMPLETE_MAX_RESULTS = "AutoCompleteMaxResults";
        #endregion
    }
}
