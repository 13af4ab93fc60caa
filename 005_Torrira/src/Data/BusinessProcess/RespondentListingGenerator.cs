using System;


using CrystalDecisions.CrystalReports.Engine;
using Torrira.Common.DataAccessLayer;
using Torrira.Resources.ResourceManager;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// Business class for managing the generation of respondent listing reports
    /// </summary>
    [Serializable]
    public class RespondentListingGenerator : BaseBusinessClass
    {
        /// <summary>
        /// FOR INTERNAL USE
        /// Retrieves the respondent listing generation task of the provided project
        /// </summary>
        /// <param name="_projectID"></param>
        /// <returns></returns>
        public static BusinessTask GetRespondentListingGenerationTask(int _projectID)
        {
            // Returns null when no listing task is active for the project.
            return ActiveBusinessTasks.Instance.GetActiveTask(typeof(RespondentListingGenerationTask).ToString(), _projectID);
            
        }



        /// <summary>
        /// FOR INTERNAL USE
        /// Check if the respondent listing generation task is alive
        /// </summary>
        public static bool GetRespondentListingGenerationTaskIsAlive(int _projectID)
        {
            // Lets callers avoid starting a second listing for the same project, since the start
            // methods below do not check this themselves.
            return ActiveBusinessTasks.Instance.GetActiveTaskIsAlive(typeof(RespondentListingGenerationTask).ToString(), _projectID);
        }

        /// <summary>
        /// Generate a respondent listing (started in a different thread)
        /// </summary>
        /// <param name="_userID"></param>
        /// <param name="_projectID"></param>
        /// <param name="_reportFileLocation"></param>
        /// <param name="_resourceManager"></param>
        /// <param name="_options"></param>
        public static void ThreadedGenerateRespondentListing(int _userID, int _projectID, string _reportFileLocation, ResourceManager _resourceManager, RespondentListingOptions _options, int _userTimeZone)
        {
            // Returns at once. The task is registered with ActiveBusinessTasks and can be followed
            // with the methods above.
            RespondentListingGenerationTask generationTask = new RespondentListingGenerationTask(ActiveBusinessTasks.Instance, _userID, _projectID, _reportFileLocation, _resourceManager, _options, _userTimeZone);
            generationTask.ExecuteThreaded();
        }

        /// <summary>
        /// Generates a respondent listing for the provided project and for the provided fields (blocking call)
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="projectId"></param>
        /// <param name="reportFileLocation"></param>
        /// <param name="resourceManager"></param>
        /// <param name="options"></param>
        public static void GenerateRespondentListing(int userId, int projectId, string reportFileLocation, ResourceManager resourceManager, RespondentListingOptions options, int userTimeZone)
        {
            // Runs on the calling thread without creating a task, so nothing is registered or
            // reported as progress.
            RespondentListingGenerationTask.ListingGenerator generator = new RespondentListingGenerationTask.ListingGenerator();
            
            // Any export to file happens inside this call, before the report is closed.
            ReportDocument report = generator.GenerateCrystalReport(projectId, userId, reportFileLocation, resourceManager, options, userTimeZone);
            report.Close();
            report.Dispose();
        }
    }
}
