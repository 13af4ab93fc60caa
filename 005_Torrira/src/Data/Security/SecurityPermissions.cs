/*
 * Groups the permission and feature codes as string constants inside nested classes, one class per
 * kind of object, plus two enums that give numeric codes for object types and actions. Nothing
 * here holds state or performs a check; callers read the constants directly through the nested
 * class names, such as SecurityPermissions.Project.CanRead. Many codes repeat the same text across
 * classes, so a code string alone does not show which class it came from.
 */
using System;

namespace Torrira.Data.Security
{
    /// <summary>
    /// Has only an empty public constructor and no instance members; everything useful is reached
    /// statically through the nested types.
    /// </summary>
    public class SecurityPermissions
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SecurityPermissions() { }

        /// <summary>
        /// Item class contains the standard permisions that apply to the generic object data.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Because these are const, each value is copied into any assembly that uses it when
            /// that assembly is compiled, so changing a string here only takes effect in other
            /// assemblies after they are rebuilt.
            /// </summary>
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            public const string CanChangeState = "START_STOP";
            public const string CanPublish = "PUBLISH";
            /// <summary>
            /// The leading dollar sign sets this code apart from the plain action codes;
            /// Questionnaire.IsUnlock and PhoneTemplates.IsUnlock use the same string.
            /// </summary>
            public const string IsUnlocked = "$UNLOCK";
        }

        /// <summary>
        /// Unlike the per-object classes, none of these codes repeat the basic CREATE, DELETE,
        /// MODIFY or READ strings.
        /// </summary>
        public class Feature
        {
            public const string CanUseDashboard = "CAN_USE_DASHBOARD";
            public const string CanUseMonitoring = "CAN_USE_MONITORING";
            public const string CanUseSecurity = "CAN_USE_USM";
            public const string CanArchive = "ARCHIVE_CAN_ARCHIVE";
            /// <summary>
            /// Unlike the codes around it, this one is phrased as a denial rather than a grant.
            /// </summary>
            public const string DenyUseCCW = "DENY_USE_CCW";
            /// <summary>
            /// Uses the same string as Project.CanUseReporting.
            /// </summary>
            public const string CanUseReporting = "USE_REPORTING";
            public const string CanUseReportingPortal = "USE_REPORTING_PORTAL";
            public const string CanUseEmailCampaign = "CAN_USE_EMAILCAMPAIGN";
            public const string CanMonitorLicenses = "CAN_SEE_LIC_STATUS";
            public const string CanUseMessaging = "CAN_USE_MESSAGING";
            public const string CanUseCAPIDashboard = "CAN_USE_CAPIDASHBOARD";
            public const string CanUseVICasAdmin = "USE_VIC_AS_ADMIN";
            public const string CanUseVICasPublisher = "USE_VIC_AS_PUBLISHER";
            public const string CanUseEmailManagement = "CAN_USE_EMAIL_MANAGEMENT_FOR_CC";
            public const string CanUseEmailExclusionList = "CAN_USE_EMAIL_EXCLUSION_LIST";
            public const string CanUseTaskScheduler = "USE_TASKSSCHEDULER";
            public const string CanUseA4Survey = "CAN_USE_A4SURVEY";
            public const string CanReadPII = "CAN_READ_PII";
            public const string CanAssignWorkflow = "CAN_ASSIGN_WORKFLOW";
            public const string CanEditWorkflow = "CAN_EDIT_WORKFLOW";
        }

        /// <summary>
        /// ObjectTypes enumeration contains the different types of the objects that are present into the database.
        /// </summary>
        public enum ObjectTypes
        {
            /// <summary>
            /// Values run from 1 to 71 with explicit numbers; 26, 59 and 60 are not assigned, so
            /// casting one of those integers gives a value with no named member.
            /// </summary>
            Root = 1,
            MACHINE = 2,
            PHONE_TEMPLATE = 3,
            PROJECT = 4,
            QUESTIONNAIRE = 5,
            REPORT = 6,
            SCHEDULE = 7,
            STORE = 8,
            USER = 9,
            /// <summary>
            /// Names ending in _CTNR sit beside a member with the same base name, for example
            /// PROJECT_CTNR = 14 and PROJECT = 4; SYSTEM_CONFIG_CNTR spells that ending
            /// differently.
            /// </summary>
            SYSTEM_SERVER_CTNR = 10,
            SYSTEM_SERVER = 11,
            CONTEXT_CTNR = 12,
            CONTEXT = 13,
            PROJECT_CTNR = 14,
            USERS_CTNR = 15,
            SCHEDULE_CTNR = 16,
            REPORT_CTNR = 17,
            QUESTIONNAIRE_CTNR = 18,
            PHONE_TEMPLATE_CTNR = 19,
            MACHINE_CTNR = 20,
            STORE_CTNR = 21,
            SETTINGS_CTNR = 22,
            SYSTEM_CONFIG_CNTR = 23,
            SYSTEM_CONFIG = 24,
            CCW_FEATURES = 25,
            FILE_MANAGEMENT = 27,
            EXPORTED_FILES = 28,
            IMPORTATION = 29,
            TRANSACTION_EXPORTER = 30,
            PROJECT_MANAGEMENT = 31,
            EMAIL_MANAGER = 32,
            EMAIL_SENDER = 33,
            PROJECT_MANAGER = 34,
            PROJECT_SCHEDULER = 35,
            PROJECT_SAMPLER = 36,
            PANELIST_MANAGEMENT = 37,
            PANELIST_BROWSER = 38,
            REWARDS = 39,
            ATTRIBUTE_DESIGNER = 40,
            PICKLIST_DESIGNER = 41,
            FILTER_DESIGNER = 42,
            REPORTS = 43,
            SUBPANEL_MANAGER = 44,
            SECURITY = 45,
            /// <summary>
            /// REPORT2 and the REPORT2_ members are separate values from REPORT = 6 and REPORTS =
            /// 43.
            /// </summary>
            REPORT2 = 46,
            REPORT2_CTNR = 47,
            CC_QUESTIONNAIRE_LIBRARY = 48,
            QLIB_QUESTION = 49,
            QLIB_CHOICELIST = 50,
            QLIB_JAVASCRIPT = 51,
            QLIB_INCLUDE = 52,
            PANEL_MANAGEMENT = 53,
            PORTAL_MANAGEMENT = 54,
            PANEL_CTNR = 55,
            PANEL_GRP = 56,
            PORTAL_CTNR = 57,
            PORTAL_GRP = 58,
            CC_LONGTABLE_MANAGER = 61,
            CAPI = 62,
            REPORT2QPRINT = 63,
            REPORT2_CALLRESULT = 64,
            REPORT2_CROSSTAB = 65,
            REPORT2_QUOTAS = 66,
            REPORT2_MONITORING = 67,
            REPORT2_OPENEND = 68,
            REPORT2_PAUSETIME = 69,
            REPORT2_CAPITRACKING = 70,
            REPORT2_CALLINBOUND = 71
        }

        #region Action Types Enumerator
        public enum ActionTypes
        {
            /// <summary>
            /// The values are not contiguous: 3 and 6 are skipped, and CAN_USE_DASHBOARD jumps to
            /// 52. Apart from UNLOCK and ALL, each member name matches the text of a string code,
            /// so ActionTypes.CREATE.ToString() gives "CREATE", equal to Item.CanCreate, while
            /// UNLOCK gives "UNLOCK", without the dollar sign used by Item.IsUnlocked.
            /// </summary>
            UNLOCK = 1,
            ALL = 2,
            CREATE = 4,
            DELETE = 5,
            MODIFY = 7,
            PUBLISH = 8,
            READ = 9,
            START_STOP = 10,
            CAN_USE_DASHBOARD = 52
        }
        #endregion

        /// <summary>
        /// Project class contains the permisions that apply to the project objects.
        /// </summary>
        public class Project
        {
            /// <summary>
            /// Starts with the same five basic strings as Item, then adds project-specific codes.
            /// </summary>
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            public const string CanChangeState = "START_STOP";
            /// <summary>
            /// Uses the same string as Browse.CanModify.
            /// </summary>
            public const string CanModifyInBrowse = "DATA_BROWSE_MODIFY";
            public const string CanUseCallBacksAssignment = "USE_CB_ASGMNT";
            public const string CanUseCallBacksCalendar = "USE_CB_CALENDAR";
            public const string CanUseCallBackRules = "USE_CB_RULES";
            public const string CanUseExtendedCallBackRules = "USE_CB_RULES_EX";
            public const string CanUseCallBacksShifts = "USE_CB_SHIFTS";
            public const string CanUseCallBacksTimeSlots = "USE_CB_SLOTS";
            public const string CanUseDataBrowser = "USE_DATA_BROWSER";
            public const string CanUseDataCodification = "USE_DATA_CODIFICATION";
            public const string CanUseDataProcessing = "USE_DATAPROCESSING";
            public const string CanUseExtract = "USE_EXTRACT";
            public const string CanUseFieldOptions = "USE_FIELD_OPT";
            public const string CanUseFileBrowser = "USE_FILEBROWSER";
            public const string CanUseFilters = "USE_FILTER";
            public const string CanUseImport = "USE_IMPORT";
            public const string CanUseInterviewer = "USE_INTERVIEWER";
            public const string CanUseIntWebProjectLogs = "USE_INTWEBPROJECTLOGS";
            public const string CanUseMonitoringGoals = "USE_MON_GOALS";
            public const string CanUseQuotaDefinition = "USE_QUOTA_DEF";
            public const string CanUseQuotaSchedules = "USE_QUOTA_SCH";
            public const string CanUseReplicationSettings = "USE_REPLICATIONSETTINGS";
            /// <summary>
            /// Uses the same string as Feature.CanUseReporting.
            /// </summary>
            public const string CanUseReporting = "USE_REPORTING";
            public const string CanUseTasks = "USE_TASKS";
            public const string CanAddUsers = "ADD_USERS_TO_PROJECT";
            public const string CanUseApperance = "CAN_USE_APPEARANCE";
            public const string CanUseInterviewSimulator = "USE_INTERVIEW_SIMULATOR";
            public const string CanUseProjectDataView = "USE_ACCESSTO_PROJECT_DATA_VIEW";
            public const string CanUseCapiAgentAppointmentColumns = "USE_CAPI_APPOINTMT_COLUMNS";
            public const string CanUseCapiQuotasManagement = "USE_QUOTAS_PER_AGENT";
            public const string CanUseMessagingContacts = "USE_CAPI_MESSAGES";
            public const string CanAssignCasesToInterviewer = "USE_CAPI_ASSIGN_SAMPLE";
            public const string CanResetLocationToServer = "USE_RESP_LOCALISATION";
            /// <summary>
            /// Uses the same string as Browse.CanUseSampleDeactivation.
            /// </summary>
            public const string CanUseSampleDeactivation = "USE_SAMPLE_DEACTIVATION";
            public const string CanUseEmailInvitation = "ACCESS_EMAIL_INVITATION";
            public const string CanUseEmailTemplate = "ACCESS_EMAIL_TEMPLATE";
            public const string CanUseCaseRestrictionDefinition = "USE_ACCESSTO_CASE_RESTRICTION_DEFINITION";
        }

        /// <summary>
        /// ProjectContainer class contains the permisions that apply to the project container object.
        /// </summary>
        public class ProjectContainer
        {
            public const string CanCreate = "CREATE";
            public const string CanModify = "MODIFY";
            public const string CanDelete = "DELETE";
            public const string CanRead = "READ";
            /// <summary>
            /// COPY appears only in this class.
            /// </summary>
            public const string CanCopy = "COPY";
            public const string CanChangeState = "START_STOP";
        }

        /// <summary>
        /// Questionnaire class contains the permisions that apply to the questionnaire object.
        /// </summary>
        public class Questionnaire
        {
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            public const string CanChangeState = "START_STOP";
            public const string CanPublish = "PUBLISH";
            public const string IsUnlock = "$UNLOCK";
            public const string CanUseTranslation = "USE_TRANSLATION";
            /// <summary>
            /// These last three codes belong to Questionnaire alone; no other class defines them.
            /// </summary>
            public const string CanUseTransactionManager = "USE_TRANSACTIONMANAGER";
            public const string CanDeletePendingTransaction = "DELETE_PENDINGTRANSACTION";
            public const string CanCommitPendingTransaction = "COMMIT_PENDINGTRANSACTION";
        }

        /// <summary>
        /// Report class contains the permisions that apply to the report object.
        /// </summary>
        public class Report
        {
            /// <summary>
            /// CanCreate here is CREATE_REPORT rather than the plain CREATE used by most classes;
            /// OpenEndsCoding also uses a suffixed form.
            /// </summary>
            public const string CanCreate = "CREATE_REPORT";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            /// <summary>
            /// EXECUTE appears only in this class.
            /// </summary>
            public const string CanExecute = "EXECUTE";
        }

        /// <summary>
        /// Schedule class contains the permisions that apply to the schedule object.
        /// </summary>
        public class Schedule
        {
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            public const string CanChangeState = "START_STOP";
        }

        /// <summary>
        /// WebSpace class contains the permisions that apply to the webspace object.
        /// </summary>
        public class WebSpace
        {
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            public const string CanChangeState = "START_STOP";
            /// <summary>
            /// The only non-basic code in WebSpace; its text starts with STORE rather than the
            /// class name.
            /// </summary>
            public const string CanViewLogs = "STORE_VIEW_LOG";
        }

        /// <summary>
        /// Has the four basic codes but, unlike Schedule, WebSpace and WorkStation, no START_STOP
        /// entry.
        /// </summary>
        public class Workflow
        {
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
        }
        /// <summary>
        /// WorkStation class contains the permisions that apply to the workstation object.
        /// </summary>
        public class WorkStation
        {
            /// <summary>
            /// WorkStation and User define the same five strings as Schedule.
            /// </summary>
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            public const string CanChangeState = "START_STOP";
        }

        /// <summary>
        /// User class contains the permisions that apply to the user object.
        /// </summary>
        public class User
        {
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            public const string CanChangeState = "START_STOP";
        }

        public class PhoneTemplates
        {
            /// <summary>
            /// Holds the four basic codes plus $UNLOCK; the declaration order differs from the
            /// other classes, which has no effect on the values.
            /// </summary>
            public const string CanModify = "MODIFY";
            public const string CanRead = "READ";
            public const string CanCreate = "CREATE";
            public const string CanDelete = "DELETE";
            public const string IsUnlock = "$UNLOCK";
        }

        public class OpenEndsCoding
        {
            /// <summary>
            /// None of these strings occurs in any other class, because each carries a suffix or a
            /// prefix.
            /// </summary>
            public const string CanCreate = "CREATE_CODE";
            public const string CanDelete = "DELETE_CODE";
            public const string CanModify = "MODIFY_CODE";
            public const string CanUseFindAndReplace = "CAN_USE_FIND_AND_REPLACE";
            public const string CanUseImport = "CAN_USE_IMPORT_OEC";
            public const string CanUseExport = "CAN_USE_EXPORT_OEC";
        }

        public class Browse
        {
            /// <summary>
            /// Uses a different string from OpenEndsCoding.CanUseFindAndReplace, so the two are
            /// separate codes despite sharing a member name.
            /// </summary>
            public const string CanUseFindAndReplace = "CC_FINDREPL_BROWSER";
            public const string CanUseUnflagCompletedCases = "CAN_USE_BROWSER_UNFLAGCOMPLETEDCASES";
            public const string CanUseSampleDeactivation = "USE_SAMPLE_DEACTIVATION";
            public const string CanUseDeleteAll = "CAN_USE_BROWSER_DELETEALL";
            /// <summary>
            /// CanModify here is DATA_BROWSE_MODIFY, not the plain MODIFY used by other classes.
            /// </summary>
            public const string CanModify = "DATA_BROWSE_MODIFY";
        }
    }
}
