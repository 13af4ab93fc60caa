/*
 * Uploads a project module's respondents in batches of at most twenty. It reads the filtered
 * respondent rows from the project database once, attaches each batch's stored responses, and
 * sends the batch through the proxy with the last sync time of the respondents-synchronization
 * task. A returned id mapping then updates sync status using the task's auto-delete days. Task
 * parameters are deserialized in the constructor and drive both the filter and those days. A
 * failing batch is logged and skipped, while any other exception ends the task with an Error
 * result.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Torrira.Business;
using Torrira.Common.FilterLib;
using Torrira.Common.Logging;
using Torrira.Service.IntegrationService.Data;
using Torrira.Service.IntegrationService.Proxies;
using Torrira.Service.IntegrationService.Proxies.Acuity4DTO;

namespace Torrira.Service.IntegrationService.Tasks {
	public class UploadRespondentsTask : BaseRespondentTask {
		private UploadRespondentsSettings parameters;

		/// <summary>
		/// Page size for the batch loop: iterationCount grows by this amount, so the pages cover
		/// rows 0-19, 20-39 and so on.
		/// </summary>
		private const int MaxRespondentToUpload = 20;

		public UploadRespondentsTask(IProxy proxy, IntegrationTaskDTO taskInfo, IntegrationServiceDataManager dataManager, UserInfoDTO userInfo) : base(proxy, taskInfo, dataManager, userInfo) {
			parameters = JsonConvert.DeserializeObject<UploadRespondentsSettings>(taskInfo.Parameters);
		}

		public override TaskType GetType() {
			return TaskType.UploadRespondents;
		}

		public override IntegrationTaskResult Execute() {
			try {
				var moduleId = Proxy.GetModuleId(TaskInfo.ProjectId);
				var surveyId = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId).SurveyId;
				// A survey id that is null or not positive skips the upload and still returns
				// Completed, and so does a survey in the recycle bin.
				if (surveyId > 0) {
					var survey = Proxy.GetSurvey(surveyId.Value);
					if (survey.Status != SurveyStatus.RecycleBin) {
						// The query runs once, and Skip/Take below page through the filled table
						// in memory without querying again.
						var respondentsData = GetFilteredRespondentsData().Tables[0].AsEnumerable();
						int iterationCount = 0;
						RespondentDataRow[] respondents;
						// The loop stops on the first empty page; with 45 rows the pages hold 20,
						// 20 and 5 rows, then the page at offset 60 is empty.
						do {
							respondents = respondentsData.Skip(iterationCount).Take(MaxRespondentToUpload).Select(dr => new RespondentDataRow(dr)).ToArray();
							if (respondents.Length > 0) {
								LoadRespondentAnswers(respondents);
								// This test runs only after a non-empty batch has been read and
								// its answers loaded, and a zero module id then ends the whole
								// task with Error before any upload.
								if (moduleId == 0) {
									return new IntegrationTaskResult(TaskStatus.Error) {
										Message = $"Unable to find module of type {Proxy.GetModuleDefinition().PageType} for project id {TaskInfo.ProjectId}"
									};
								}
								try {
									// The sync time is per module when the synchronization
									// settings hold an entry for this module, otherwise global.
									var result = Proxy.UploadRespondents(TaskInfo.ProjectId, moduleId, respondents, GetRespondentSynchronizationTaskLastSync(moduleId));
									if (result != null) {
										// Sync status is updated only when the proxy returns a
										// result.
										UpdateRespondentsSyncStatus(TaskInfo.ProjectId, result.RespondentIdsMapping, parameters.NumberOfDaysInactiveBeforeRespondentAutoDelete);
									}
								}
								catch (Exception ex) {
									// The error is swallowed here so that the remaining batches
									// still upload.
									VxLogger.Instance.LogError($"Error uploading {respondents.Count()} respondents from module {moduleId} of project {TaskInfo.ProjectId}. Respondents: [{string.Join(",", respondents.Select(r => r.ExternalId))}]", ex);
								}
								// The offset advances even after a failed batch, so that batch is
								// not retried.
								iterationCount += MaxRespondentToUpload;
							}
						} while (respondents.Length > 0);
					}
				}
				return new IntegrationTaskResult(TaskStatus.Completed);
			}
			catch (Exception ex) {
				VxLogger.Instance.LogError($"Error uploading respondents for project {TaskInfo.ProjectId}", ex);
				return new IntegrationTaskResult(TaskStatus.Error) {
					Message = $"Unable to upload respondents for project id {TaskInfo.ProjectId}"
				};
			}
		}

		/// <summary>
		/// A positive RespondentId overrides the stored filter with a single-respondent equation.
		/// The generated filter query becomes a subquery that is left-joined to RespondentPIN, so
		/// respondents without a PIN still appear with a null RspPIN. The returned set holds one
		/// table.
		/// </summary>
		public DataSet GetFilteredRespondentsData() {
			DataSet set = new DataSet();
			FilterDefinition filterDefinition = new FilterDefinition();
			if (parameters.RespondentId > 0) {
				filterDefinition.Equation = "$Q==" + parameters.RespondentId;
			}
			else {
				filterDefinition.LoadFromDataSet(parameters.FilterDefinitionDataSet);
			}

			RespondentSqlStatementGeneratorFromFilter respondentSqlStatementGeneratorFromFilter = new RespondentSqlStatementGeneratorFromFilter(TaskInfo.ProjectId, filterDefinition, DirectoryServerFacade.Current.GetCurrentUserTimeZone(UserInfo), 0, true);
			using SqlConnection projectConnection = DirectoryServerFacade.Current.GetProjectConnection(UserInfo, TaskInfo.ProjectId);
			SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
			var useLastCallResult = ConfigService.Instance.GetBoolean("UploadRespondent_UseLastCallResult");
			// The {0} slot takes the result-code column, which the config flag below chooses.
			string select = "respondentTable.ResRespondent,respondentTable.ResLanguage,respondentTable.ResTimeZone,respondentTable.ResCallBackDate,respondentTable.ManualDialing,respondentTable.ResIntervCall,respondentTable.ResTimeSlot,respondentTable.ResCallCount,respondentTable.ResLastCallDate,respondentTable.ResVersion,respondentTable.ResPriority,respondentTable.ResCompleted,respondentTable.ResConfidPhone,respondentTable.ResSeed,respondentTable.ResPhone,{0},respondentTable.ResWaveNo,respondentTable.ResBlocked,respondentTable.ResCompPredictive,respondentTable.ResCall,respondentTable.ResMonitored,respondentTable.ResLastCompQuest,respondentTable.ResPreviousCallDate,respondentTable.ResWaveImportNo,respondentTable.projectId,respondentTable.collectmode,respondentTable.modifiedBy,respondentTable.modified,respondentTable.panelistid,respondentTable.ResActive,respondentTable.Location, respondentTable.DialingMode,respondentTable.ResIntervCallName, respondentTable.RestrictionOverride";
			if (useLastCallResult) {
				// This takes hisresult from the respondent's history row with the highest
				// HisCallNumber, IsNull turns a missing history into an empty string, and the
				// alias keeps the column name ResultCode reads.
				select = string.Format(select, "IsNull((select hisresult from historic where hisrespondent=respondentTable.ResRespondent and hiscallnumber = ( SELECT MAX(HisCallNumber)  FROM Historic WITH(nolock) WHERE HisRespondent = respondentTable.ResRespondent) ),'') as ResCodeResult");
			}
			else {
				select = string.Format(select, "ResCodeResult");
			}
			sqlDataAdapter.SelectCommand = SqlCommandFactory.Create(string.Format("SELECT {0}, respondentPIN.RspPIN FROM ({1}) respondentTable LEFT JOIN [dbo].[RespondentPIN] respondentPIN ON ResRespondent = RspRespondent",
				select, respondentSqlStatementGeneratorFromFilter.GetFilteredRespondentQuery()
			), projectConnection);
			sqlDataAdapter.Fill(set);
			return set;
		}

		/// <summary>
		/// A respondent with no Response rows keeps whatever Answers already held, because only ids
		/// found in the dictionary are assigned.
		/// </summary>
		private void LoadRespondentAnswers(RespondentDataRow[] respondents) {
			if (respondents.Length > 0) {
				var answers = GetRespondentsAnswers(respondents.Select(r => r.Id));
				foreach (var respondent in respondents) {
					if (answers.TryGetValue(respondent.Id, out var respondentAnswers)) {
						respondent.Answers = respondentAnswers.ToArray();
					}
				}
			}
		}

		private System.Collections.Generic.IDictionary<string, System.Collections.Generic.IEnumerable<Answer>> GetRespondentsAnswers(System.Collections.Generic.IEnumerable<string> respondentIds) {
			DataSet dsAnswers = new DataSet();
			using SqlConnection projectConnection = DirectoryServerFacade.Current.GetProjectConnection(UserInfo, TaskInfo.ProjectId);
			var idList = respondentIds.ToList();
			SqlCommand selectCommand = SqlCommandFactory.Create(
				@"SELECT [RpsRespondent], [RpsQuestion], [RpsMatrix], [RpsMention], [RpsContent], [RpsOpened] FROM [dbo].[Response]" +
				"WHERE [RpsRespondent] IN (" + string.Join(",", idList.Select((respondentId, index) => "@respondentId" + index)) + ")", projectConnection);
			for (int index = 0; index < idList.Count; index++) {
				selectCommand.Parameters.AddWithValue("@respondentId" + index, (object)idList[index] ?? DBNull.Value);
			}
			new SqlDataAdapter {
				SelectCommand = selectCommand
			}.Fill(dsAnswers);

			// Mentions are sorted by RpsMention, while questions and matrices keep the order in
			// which the rows were returned.
			return dsAnswers.Tables[0].AsEnumerable()
				.GroupBy(dr => dr.Field<string>("RpsRespondent"))
				.Select(answersByRespondents =>
					new {
						RespondentId = answersByRespondents.Key,
						Answers = answersByRespondents.GroupBy(respondentAnswers => respondentAnswers.Field<string>("RpsQuestion"))
							.Select(answersByQuestions => new Answer {
								VariableName = answersByQuestions.Key,
								Matrices = answersByQuestions.GroupBy(questionAnswers => questionAnswers.Field<long>("RpsMatrix"))
									.Select(answersByMatrices => new Matrix {
										Index = (int)answersByMatrices.Key,
										Mentions = answersByMatrices.OrderBy(matrixAnswer => matrixAnswer.Field<int>("RpsMention"))
											.Select(matrixAnswer => new Mention {
												Index = matrixAnswer.Field<int>("RpsMention"),
												Value = matrixAnswer.Field<string>("RpsContent"),
												OpenEnd = matrixAnswer.Field<string>("RpsOpened")
											}).ToArray()
									}).ToArray()
							})
					}
				).ToDictionary(ra => ra.RespondentId, ra => ra.Answers);
		}

		/// <summary>
		/// Reads the parameters of the first task of type RespondentsSynchronization and prefers
		/// the module's own LastSync over the global one.
		/// </summary>
		private DateTime GetRespondentSynchronizationTaskLastSync(int moduleId) {
			var syncSettings = JsonConvert.DeserializeObject<RespondentsSynchronizationTask.RespondentSynchronizationSettings>(DataManager.GetTasksByType(TaskType.RespondentsSynchronization).FirstOrDefault().Parameters);
			if (syncSettings.Modules == null || !syncSettings.Modules.ContainsKey(moduleId)) {
				return syncSettings.LastSync;
			}
			return syncSettings.Modules[moduleId].LastSync;
		}

		/// <summary>
		/// Holds the values deserialized from the task's JSON parameters, and
		/// NumberOfDaysInactiveBeforeRespondentAutoDelete is passed through to the sync-status
		/// update.
		/// </summary>
		public class UploadRespondentsSettings {
			public DataSet FilterDefinitionDataSet { get; set; }
			public int RespondentId { get; set; }
			public int NumberOfDaysInactiveBeforeRespondentAutoDelete { get; set; }
		}

		/// <summary>
		/// Reads each property straight from the wrapped DataRow on access. Some names differ in
		/// case from the selected columns (panelistId, ResCallbackDate, Resphone, RspPin), and
		/// DataTable column lookup falls back to a case-insensitive match for these.
		/// </summary>
		public class RespondentDataRow : IRespondent {
			private DataRow dr;

			public RespondentDataRow(DataRow dr) {
				this.dr = dr;
			}

			public IEnumerable<IHistory> Histories { get; set; }
			public IEnumerable<IAnswer> Answers { get; set; }

			/// <summary>
			/// Id always mirrors ExternalId, and the empty setter discards any assignment.
			/// </summary>
			public string Id {
				get {
					return ExternalId;
				}
				set { }
			}
			public string ExternalId {
				get {
					return dr.Field<string>("ResRespondent");
				}
			}
			public int? PanelistId {
				get {
					return dr.Field<int?>("panelistId");
				}
			}
			public int Language {
				get {
					return dr.Field<int>("ResLanguage");
				}
			}
			public int TimeZone {
				get {
					return dr.Field<int>("ResTimeZone");
				}
			}
			public DateTime? CallBackDate {
				get {
					return dr.Field<DateTime?>("ResCallbackDate");
				}
			}
			public int? ManualDialing {
				get {
					// Read as nullable int, so a null ManualDialing value yields null.
					return dr.Field<int?>("ManualDialing");
				}
			}
			public string Phone {
				get {
					return dr.Field<string>("Resphone");
				}
			}
			/// <summary>
			/// The setter writes back into the wrapped row, so later reads through this object see
			/// the new value.
			/// </summary>
			public bool Completed {
				get {
					return dr.Field<bool>("ResCompleted");
				}
				set {
					dr["ResCompleted"] = value;
				}
			}

			/// <summary>
			/// Holds either the stored code or the last historic call result, depending on which
			/// column the select used.
			/// </summary>
			public string ResultCode {
				get {
					return dr.Field<string>("ResCodeResult");
				}
			}

			public int? LastCompletedQuestion {
				get {
					return dr.Field<int?>("ResLastCompQuest");
				}
			}

			public DateTime? LastCallDate {
				get {
					return dr.Field<DateTime?>("ResLastCallDate");
				}
			}

			/// <summary>
			/// Null when the left join found no RespondentPIN row.
			/// </summary>
			public string Pin {
				get {
					return dr.Field<string>("RspPin");
				}
			}

			public bool Active {
				get {
					return dr.Field<bool>("ResActive");
				}
			}

			public int? DialingMode {
				get {
					return dr.Field<int?>("DialingMode");
				}
			}
		}
	}
}
