/*
 * Plain settings holder for the A4S module: survey link, quota synchronization options,
 * questionnaire import and extract results, last run time and processing state. Nullable members
 * let an unset value be told apart from false or zero.
 */
using DirectoryServer;
using System;

namespace Torrira.Service.IntegrationService.Data
{
    public class A4SModuleSettings
    {
        public int? SurveyId { get; set; }

        public bool? SynchronizeQuotas { get; set; }

        public int? QuotasSynchronizationTaskId { get; set; }

        public string QuestionnaireImportResult { get; set; }

        public string QuestionnaireExtractResult { get; set; }

        /// <summary>A4S module last run time</summary>
        public DateTime? LastSynchronization { get; set; }

        public bool? RemoveCompletedCases { get; set; }

        /// <summary>A4S module processing status</summary>
        public DirSrvCDLL.ItemState State { get; set; }

        public bool? SyncCaseId { get; set; }
    }
}
