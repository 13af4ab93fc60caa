// Stand-in for the directory server's client library (the server can't be had here): the
// deployment settings of a survey-platform module, from the fields of its A4Module page.
using System;
using System.Xml.Linq;

namespace DirectoryServer.ProjectManagement
{
    public class ProjectDeploymentA4S
    {
        public class Settings
        {
            public int? SurveyId;
            public bool? SynchronizeQuotas;
            public bool? SyncCaseIds;
            public int? QuotasSynchronizationTaskId;
            public bool? RemoveCompletedCases;
        }

        private Settings m_settings = new Settings();

        public ProjectDeploymentA4S(DirectoryServerClient _client, uint _moduleId)
        {
            XElement module = DirectoryStore.Find(_moduleId);
            Func<string, string> field = n => DirectoryStore.Field(module, PageType.A4Module, n);
            Func<string, int?> number = n => field(n) == null ? (int?)null : DirectoryStore.Int(field(n));
            Func<string, bool?> flag = n => field(n) == null ? (bool?)null : DirectoryStore.Flag(field(n));
            m_settings.SurveyId = number("SurveyId");
            m_settings.SynchronizeQuotas = flag("SynchronizeQuotas");
            m_settings.SyncCaseIds = flag("SyncCaseIds");
            m_settings.QuotasSynchronizationTaskId = number("QuotasSynchronizationTaskId");
            m_settings.RemoveCompletedCases = flag("RemoveCompletedCases");
        }

        public Settings DeploymentSettings
        {
            get { return m_settings; }
        }
    }
}
