using System;
using System.Collections.Generic;

namespace Torrira.Service.IntegrationService.Tasks
{
    /// <summary>
    /// The task that brings the platform's respondents into the projects; its parameters (JSON)
    /// tell when it last ran, overall and per module.
    /// </summary>
    public class RespondentsSynchronizationTask
    {
        public class RespondentSynchronizationSettings
        {
            public DateTime LastSync { get; set; }

            public Dictionary<int, ModuleSynchronizationSettings> Modules { get; set; }
        }

        public class ModuleSynchronizationSettings
        {
            public DateTime LastSync { get; set; }
        }
    }
}
