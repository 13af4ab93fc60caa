/*
 * Carries one integration task row between the data manager's task queries and their callers.
 */
using System;
using Torrira.Service.IntegrationService.Proxies;
using Torrira.Service.IntegrationService.Tasks;

namespace Torrira.Service.IntegrationService.Data
{
    public class IntegrationTaskDTO
    {
        /// <summary>
        /// The chained assignment gives all three dates the same UtcNow instant, so a newly built
        /// task is due at the moment it was created.
        /// </summary>
        public IntegrationTaskDTO()
        {
            LastExecutionDateTime = CreationDate = ScheduleDateTime = DateTime.UtcNow;
        }

        public int Id { get; set; }
        public TaskType Type { get; set; }
        public ProxyType ProxyType { get; set; }
        public int ProjectId { get; set; }
        public TaskStatus Status { get; set; }
        public DateTime ScheduleDateTime { get; set; }
        public string Parameters { get; set; }
        public DateTime LastExecutionDateTime { get; set; }
        public string Result { get; set; }

        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }

    }
}
