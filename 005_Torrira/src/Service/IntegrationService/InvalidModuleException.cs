using System;

namespace Torrira.Service.IntegrationService
{
    /// <summary>
    /// A survey-platform module that can't be used: no survey is mapped to it, or its survey is
    /// gone from the platform.
    /// </summary>
    public class InvalidModuleException : Exception
    {
        public enum InvalidReason
        {
            QuestionnaireNotMapped,
            SurveyNotFound
        }

        public InvalidModuleException(int _moduleId, InvalidReason _reason)
            : base(string.Format("Module {0} is invalid: {1}.", _moduleId, _reason))
        {
        }
    }
}
