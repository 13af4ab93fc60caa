/*
 * Builds a respondent listing as a Crystal Reports document, either as a background business task
 * or directly through the nested ListingGenerator. ListingGenerator stores the project, user,
 * options and time zone in fields and loads the basic or advanced .rpt template. It then runs one
 * batched SQL script on the project database to fill a DataSet and binds that DataSet to the
 * report and its subreports. Finally it suppresses the sections the options exclude, translates
 * text objects through the ResourceManager, and can export the result to disk.
 * GenerateCrystalReport must run first, because every private helper reads the fields it sets.
 */
using System;
using System.Data;
using System.Text;


using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Torrira.Common.DataAccessLayer;
using Torrira.Resources.ResourceManager;
using Torrira.Service;
using Torrira.Common.FilterLib;

namespace Torrira.Data.BusinessProcess
{
    /// <summary>
    /// A business task to generate a respondent listing report
    /// </summary>
    [Serializable]
    public class RespondentListingGenerationTask : BusinessTask
    {
        private ResourceManager resourceManager;
        private RespondentListingOptions options;
        private string reportFileLocation;
        private int userTimeZone;

        /// <summary>
        /// TaskProcess implementation for the generation of a respondent listing report
        /// </summary>
        protected override void TaskProcess()
        {
            // The report is needed only for the export done inside GenerateCrystalReport, so the
            // document is closed and disposed as soon as that call returns.
            ListingGenerator generator = new ListingGenerator();
            ReportDocument report = generator.GenerateCrystalReport(ProjectId, UserId, reportFileLocation, resourceManager, options, userTimeZone);
            report.Close();
            report.Dispose();
        }

        /// <summary>
        /// Instantiate a respondent listing generation task
        /// </summary>
        /// <param name="_owner"></param>
        /// <param name="_userId"></param>
        /// <param name="_projectId"></param>
        public RespondentListingGenerationTask(ActiveBusinessTasks _owner, int _userId, int _projectId, string _reportFileLocation, ResourceManager _resourceManager, RespondentListingOptions _options, int _userTimeZone)
            : base(_owner, _userId, _projectId)
        {
            resourceManager = _resourceManager;
            reportFileLocation = _reportFileLocation;
            options = _options;
            userTimeZone = _userTimeZone;
        }

        /// <summary>
        /// Retrieve the title of this business task (displayed in the status page)
        /// </summary>
        public override String Title
        {
            get
            {
                return "##BusinessProcess_GenerateRespondentListing##";
            }
        }

        public class ListingGenerator : BaseBusinessClass
        {
            private int projectId;
            private int userId;
            private DirectoryServer.IVxProject project;
            private ResourceManager resourceManager;
            private RespondentListingOptions options;
            private int userTimeZone;

            /// <summary>
            /// Caps the respondent rows selected into #Respondents, and with them the respondents
            /// whose history and responses are fetched.
            /// </summary>
            public const int MAX_RESPONDENTRESULT = 1000;


            private uint GetQuestionnaireID()
            {
                DirectoryServer.IVxQuestionnaire questionnaire = GetWorkingDirectoryServer().GetProject((uint)projectId).Questionnaire();
                // Returns 0 when the project has no questionnaire, and that 0 then becomes the
                // questionnaire id used by the question queries.
                return questionnaire != null ? questionnaire.ID : 0;
            }

            private static string EscapeSqlLiteral(string value)
            {
                // Doubles single quotes so a value can sit inside a quoted SQL literal; for
                // example it's becomes it''s. A null value comes back as null.
                return value == null ? null : value.Replace("'", "''");
            }

            /// <summary>
            /// Produces one batched T-SQL script whose result sets come back in a fixed order:
            /// respondents, then call history if requested, then responses if questions are
            /// selected. SET, declare, select into and drop statements return no result set, so
            /// they do not shift these positions.
            /// </summary>
            private string GetListingSQLQuery()
            {
                uint questionnaireId = GetQuestionnaireID();

                // build the query to get the data
                StringBuilder builder = new StringBuilder();

                // The filter query is wrapped below as the derived table res, so it has to be a
                // complete select that exposes the res* columns read from it.
                string filteredQueryPart = Respondents.GetFilteredRespondentQuery(projectId, options.filterDefinition, false, userTimeZone);

                builder.Append("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;");

                builder.Append("declare @QuestionnaireId int;");
                builder.Append("set @QuestionnaireId = " + questionnaireId.ToString() + ";");
                // An empty filter query means no filter, and every row of respondent is read.
                if (filteredQueryPart.Length == 0)
                    filteredQueryPart = "select * from respondent";
                // Dates stored as -2, -1 or 0 are shown as empty strings; any other value is
                // converted to the user's time zone and formatted with style 120 as yyyy-mm-dd
                // hh:mi:ss text. The interviewer name falls back to the raw resintervcall value
                // when no tblobjects_view row matches.
                builder.Append(" select top " + MAX_RESPONDENTRESULT.ToString() + " resrespondent,resphone," +
                    "case when reslastcalldate in (-2,-1,0) then '' else convert(varchar," + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("reslastcalldate", true, userTimeZone) + ",120) end as reslastcalldate," +
                    "rescoderesult,resintervcall, coalesce(a.name,resintervcall) as resinterviewername,respriority," +
                    "case when rescallbackdate in (-2,-1,0) then '' else convert(varchar," + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("rescallbackdate", true, userTimeZone) + ",120) end as rescallbackdate,resseed " +
                    "into #Respondents ");
                builder.Append("from (" + filteredQueryPart + ") res ");
                builder.Append("left outer  join tblobjects_view a on ");
                builder.Append("cast(k_id as varchar) = resintervcall ");
                // Only this select returns respondent rows. The select into above just fills the
                // temp table, and the later history and response queries join to it, so they cover
                // the same respondents.
                builder.Append(";select * from #Respondents order by resseed ");

                if (options.includeCallHistory)
                {
                    // The same style 120 text is cut twice: characters 1 to 10 give the date part,
                    // and characters 12 to 19 give the time part, skipping the space between them.
                    builder.Append(";select hisrespondent,substring(convert(varchar," + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("hiscalldate", true, userTimeZone) + ",120),1,10) as hiscalldate, ");
                    builder.Append("substring(convert(varchar," + InternationalService.Instance.ConvertSqlUTCDateTimeToUserDateTime("hiscalldate", true, userTimeZone) + ",120),12,8) as hiscalltime,  ");
                    builder.Append("hiscallduration,hisresult, ");
                    builder.Append("coalesce(a.name,hisinterviewer) as hisinterviewname ");
                    builder.Append("from historic ");
                    builder.Append("inner join #Respondents  ");
                    builder.Append("on hisrespondent = resrespondent ");
                    builder.Append("left outer  join tblobjects_view a on ");
                    builder.Append("cast(k_id as varchar) = hisinterviewer ");
                    builder.Append("order by hisrespondent,hiscallnumber ");

                }

                if (options.questionsToInclude != null && options.questionsToInclude.Count > 0)
                {
                    string sqlQuestions = GetQuestionInValuesSQL();

                    // Code labels are gathered into #CodeLabels first, so that each response can
                    // be matched to its label text by alias and code. The alias list and the
                    // optional language test go into the labelcontent join condition, ahead of the
                    // WHERE clause.
                    builder.Append(";select distinct q.position,q.alias,code,cast(text as nvarchar(4000)) as text into #CodeLabels  ");
                    builder.Append("from Question q ");
                    builder.Append("inner join questioncode qc ");
                    builder.Append("on  qc.questionnaire=q.questionnaire and qc.alias = q.alias ");
                    builder.Append("inner join labelcontent lc  ");
                    builder.Append("on lc.questionnaire=q.questionnaire and lc.id=qc.label ");
                    builder.Append("and q.alias in " + sqlQuestions);
                    if (options.questionnaireLanguage != null && options.questionnaireLanguage != "")
                        builder.Append("and language='" + EscapeSqlLiteral(options.questionnaireLanguage) + "' ");
                    builder.Append("where  ");
                    builder.Append("q.questionnaire=@QuestionnaireId ");
                    builder.Append("order by q.position,qc.code ");
                    builder.Append(";select rpsrespondent,rpsquestion,q.position,rpsmatrix,rpsmention,rpstype,rpscontent,coalesce(cl.text,'') as rpscodelabel ");
                    if (options.includeOpenEnds)
                        builder.Append(",rpsopened ");
                    else
                        builder.Append(", '' as rpsopened ");
                    builder.Append("from response ");
                    builder.Append("inner join #Respondents  ");
                    builder.Append("on rpsrespondent = resrespondent ");
                    builder.Append("left outer join Question q on q.questionnaire=@QuestionnaireId and q.alias = rpsquestion ");
                    builder.Append("left outer join #CodeLabels cl ");
                    builder.Append("on cl.alias = rpsquestion and cl.code = rpscontent  ");
                    // Only non-empty responses of rpstype '0' to the selected questions are
                    // listed. rpscodelabel is an empty string when the content matches no code
                    // label.
                    builder.Append("where rpscontent!= '' ");
                    builder.Append("and rpstype = '0' ");
                    builder.Append(" and rpsquestion in " + sqlQuestions);
                    builder.Append("order by rpsrespondent,q.position,rpsmatrix,rpsmention ");

                    builder.Append(";drop table #CodeLabels  ");


                }

                builder.Append(";drop table #Respondents ");


                return builder.ToString();
            }

            private string GetQuestionInValuesSQL()
            {
                // build the query asking for the questions
                string questionsQueryPart = " (";

                // Example: aliases Q1 and Q2 give " ('Q1','Q2') ", with spaces on both ends so the
                // text can be dropped straight into the SQL. An empty list would give " () ",
                // which is why the callers check Count > 0 first.
                for (int i = 0; i < options.questionsToInclude.Count; i++)
                {
                    if (i > 0)
                    {
                        questionsQueryPart += ",";
                    }
                    questionsQueryPart += "'" + EscapeSqlLiteral((String)options.questionsToInclude[i]) + "'";
                }

                questionsQueryPart += ") ";
                return questionsQueryPart;
            }

            private void GetAdvancedReportData(DataSet _ds)
            {
                // Question and choice labels come from the system database, not the project
                // database, and both queries filter by the questionnaire id and
                // options.listingLanguage.
                VxDbClient systemClient = CreateSystemDbClient();

                // With no questions selected, IN (NULL) matches nothing but still returns the columns.
                string questionsIn = (options.questionsToInclude != null && options.questionsToInclude.Count > 0) ? GetQuestionInValuesSQL() : " (NULL) ";

                string query = "SELECT Alias AS QuestionAlias, mText.Text AS MessageToInterviewer, lText.Text AS QuestionLongLabel, sText.Text AS QuestionShortLabel "
                    + "FROM Question q "
                    + "LEFT OUTER JOIN LabelContent mText on q.Message = mText.Id AND mText.Questionnaire = @QID AND mText.Language = @Lang "
                    + "LEFT OUTER JOIN LabelContent lText on q.LongLabel = lText.Id AND lText.Questionnaire = @QID AND lText.Language = @Lang "
                    + "LEFT OUTER JOIN LabelContent sText on q.ShortLabel = sText.Id AND sText.Questionnaire = @QID AND sText.Language = @Lang "
                    + "WHERE (q.Questionnaire = @QID) AND (q.Alias IN " + questionsIn + ") ";

                VxDbParameter questionnaireParam = new VxDbParameter(VxDbType.Int, "@QID", (int)GetQuestionnaireID());
                VxDbParameter langParam = new VxDbParameter(VxDbType.Int, "@Lang", options.listingLanguage);

                DataSet ds = systemClient.ExecuteQuery(query, questionnaireParam, langParam);
                // Each table is renamed to what the advanced template expects and copied into the
                // caller's DataSet, because a DataTable that already belongs to one DataSet cannot
                // be added to another.
                ds.Tables[0].TableName = "RespondentListing_Question";
                _ds.Tables.Add(ds.Tables[0].Copy());

                // Choices are loaded for every question of the questionnaire, not just the
                // selected ones.
                query = "SELECT [Alias] AS QuestionAlias, [Code], [LabelContent].[Text] AS ChoiceLabel "
                     + "FROM [QuestionCode] "
                     + "INNER JOIN LabelContent ON [LabelContent].[Id] = [QuestionCode].[Label] AND [LabelContent].[Questionnaire] = @QID AND [LabelContent].[Language] = @Lang "
                     + "WHERE [QuestionCode].[Questionnaire] = @QID";

                ds = systemClient.ExecuteQuery(query, questionnaireParam, langParam);
                ds.Tables[0].TableName = "RespondentListing_Choice";
                _ds.Tables.Add(ds.Tables[0].Copy());


            }

            private DataSet GenerateListingData()
            {
                VxDbClient client = CreateProjectDbClient(projectId);
                // get and build the listing data
                DataSet dataSet = client.ExecuteQuery(GetListingSQLQuery());
                dataSet.Tables[0].TableName = "RespondentListing_Respondent";
                // Table 0 is always the respondents. History takes index 1 when it is included, so
                // responses land at index 2 with history and at index 1 without it; for example,
                // history off with two questions selected gives Respondent at 0 and Responses at
                // 1.
                int i;
                if (options.includeCallHistory)
                {
                    dataSet.Tables[1].TableName = "RespondentListing_Historic";
                    i = 2;
                }
                else
                    i = 1;

                if (options.questionsToInclude != null && options.questionsToInclude.Count > 0)
                {
                    dataSet.Tables[i].TableName = "RespondentListing_Responses";
                }

                // The advanced tables are appended after the project tables, so the indexes used
                // above stay unchanged.
                if (options.advancedReport)
                {
                    GetAdvancedReportData(dataSet);
                }

                return dataSet;
            }

            private void TranslateStringsAndSuppressItems(ReportObjects _reportObjects)
            {

                foreach (ReportObject reportObject in _reportObjects)
                {
                    // A subreport is opened and walked recursively through
                    // TranslateReportStringsAndSuppressItems, so its sections get the same
                    // suppression and translation.
                    if (reportObject.Kind == ReportObjectKind.SubreportObject)
                    {
                        SubreportObject subreport = (SubreportObject)reportObject;
                        ReportDocument reportDocument = subreport.OpenSubreport(subreport.SubreportName);
                        TranslateReportStringsAndSuppressItems(reportDocument);
                    }
                    else
                    {
                        // The open-end label and field are hidden when includeOpenEnds is false
                        // and shown when it is true.
                        if (reportObject.Name == "TextLabelOpenEnd" || reportObject.Name == "FieldOpenEnd")
                        {
                            reportObject.ObjectFormat.EnableSuppress = !options.includeOpenEnds;
                        }

                        if (reportObject.Kind == ReportObjectKind.TextObject)
                        {
                            TextObject textObject = (TextObject)reportObject;
                            textObject.Text = resourceManager.GetStringTranslated(textObject.Text, options.userLanguage);
                        }
                    }
                }
            }

            private void TranslateReportStringsAndSuppressItems(ReportDocument _report)
            {
                foreach (CrystalDecisions.CrystalReports.Engine.Section section in _report.ReportDefinition.Sections)
                {
                    // A section excluded by the options is suppressed and skipped, so its objects
                    // are neither translated nor walked into.
                    if (section.Name == "SectionHistory" && options.includeCallHistory == false)
                    {
                        section.SectionFormat.EnableSuppress = true;
                        continue;
                    }
                    if (section.Name == "SectionResponse" && (options.questionsToInclude == null || options.questionsToInclude.Count == 0))
                    {
                        section.SectionFormat.EnableSuppress = true;
                        continue;
                    }

                    TranslateStringsAndSuppressItems(section.ReportObjects);
                }
            }


            public ReportDocument GenerateCrystalReport(int _projectId, int _userId, string _reportFileLocation, ResourceManager _resourceManager, RespondentListingOptions _options, int _userTimeZone)
            {
                projectId = _projectId;
                userId = _userId;
                userTimeZone = _userTimeZone;
                // These fields are set before anything else because GenerateListingData and the
                // translation helpers read them instead of taking parameters.
                project = GetWorkingDirectoryServer().GetProject((uint)projectId);
                resourceManager = _resourceManager;
                options = _options;

                ReportDocument report = new ReportDocument();
                if (_options.advancedReport)
                {
                    report.Load(System.IO.Path.Combine(_reportFileLocation, "RespondentListingAdvanced.rpt"));
                }
                else
                {
                    report.Load(System.IO.Path.Combine(_reportFileLocation, "RespondentListing.rpt"));
                }

                // construct the data objects
                DataSet dataSet = GenerateListingData();

                // set the data source for the report
                report.SetDataSource(dataSet);

                // set the project name
                TextObject titleText = (TextObject)report.ReportDefinition.ReportObjects["TextReportTitle"];
                // The title uses the name of the project's parent directory item when it can be
                // read. It falls back to the project's own name if that lookup throws or returns
                // no name.
                string projectName = project.Name;
                try
                {
                    DirectoryServer.DirectoryItem parent = GetWorkingDirectoryServer().GetItem(project.ParentID);
                    if (parent != null && parent.Name != null)
                        projectName = parent.Name;
                }
                catch
                {
                    //Ignore error
                }
                titleText.Text = resourceManager.GetStringTranslated("##Global_RespondentListing## ##Global_Project##:" + projectName, _options.userLanguage);

                if (options.includeCallHistory == false)
                    report.ReportDefinition.Sections["SectionHistory"].SectionFormat.EnableSuppress = true;

                foreach (CrystalDecisions.CrystalReports.Engine.Section _section in report.ReportDefinition.Sections)
                {
                    // Only subreports in sections that are not yet suppressed get the data source.
                    // At this point only SectionHistory can have been suppressed, since
                    // SectionResponse is suppressed later, during translation.
                    if (_section.SectionFormat.EnableSuppress == false)
                    {

                        foreach (ReportObject _reportObject in _section.ReportObjects)
                        {
                            if (_reportObject.Kind == ReportObjectKind.SubreportObject)
                            {
                                SubreportObject subreport = (SubreportObject)_reportObject;
                                ReportDocument reportDocument = subreport.OpenSubreport(subreport.SubreportName);
                                reportDocument.SetDataSource(dataSet);
                            }

                        }
                    }

                }
                // Translation runs after data binding and before export, so an exported file
                // already has its suppressions and translated text.
                TranslateReportStringsAndSuppressItems(report);
                if (_options.exportToFile)
                    report.ExportToDisk(options.exportFormat, options.exportFileName);

                return report;
            }
        }
    }
}
