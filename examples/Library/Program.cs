// The short example of 005 (Torrira.dll): a few of its jobs that run without SQL Server, on input made
// here, printing what comes back. The respondent upload needs the survey-platform stand-in started as
// the README says; it stops at SQL Server, and the error is printed.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Torrira.Business.LongTable.DataReader;
using Torrira.Business.SyntaxParser;
using Torrira.Common.FilterLib;
using Torrira.Common.SyntaxParser;
using Torrira.Data;
using Torrira.Parser;
using Torrira.Service.IntegrationService;
using Torrira.Service.IntegrationService.Data;
using Torrira.Service.IntegrationService.Proxies;
using Torrira.Service.IntegrationService.Tasks;

namespace Torrira.Examples.Library
{
    /// <summary>
    /// Runs four independent demonstrations in a row. Only the upload is inside try/catch, so an
    /// exception in the filter, quota or long-table part ends the run.
    /// </summary>
    public class Program
    {
        // Project 21 of the stand-in directory, with its survey-platform module.
        private const int ProjectId = 21;

        /// <summary>
        /// Minimal ISurvey, used only to pass a name and a target folder to CreateSurvey.
        /// </summary>
        private class Survey : ISurvey
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public int FolderId { get; set; }
            public bool PendingChanges { get; set; }
        }

        /// <summary>
        /// Gives the questionnaire a fixed id and name through its private dirsrvQuestionnaire
        /// field.
        /// </summary>
        private class DirSrvQuestionnaire : DirectoryServer.IVxQuestionnaire
        {
            public uint ID { get { return 31; } }
            public string Name { get { return "Satisfaction"; } }
        }

        public static void Main(string[] _args)
        {
            DBQuestionnaire questionnaire = Questionnaire();

            Console.WriteLine("== A filter saved to XML and turned into respondent SQL");
            // The equation refers to GENDER and AGE, the two questions that Questionnaire()
            // defines.
            FilterDefinition filter = new FilterDefinition { FilterTitle = "Women aged 35+", Equation = "GENDER=2 AND AGE=#2-#3 AND NOT $Q=5" };
            filter.RespondentCase = RespondentFilterParameters.CaseEnumeration.NotCompleted;
            // The filter goes through XML into a new object, so the SQL below is built from what
            // the round trip kept.
            string xml = filter.GetXMLFilterDefinition();
            Console.WriteLine(xml);
            FilterDefinition loaded = new FilterDefinition();
            loaded.SetFilterDefinitionFromXML(xml);
            EquationParser parser = new EquationParser(questionnaire);
            ParsingResult result = parser.ParseEquation(loaded.GetFinalEquation());
            RespondentFilterGenerator generator = new RespondentFilterGenerator();
            // The generator asks for range values and question choices through these events, and
            // the parser answers them from the questionnaire.
            generator.OnResolveRangeValues += parser.ResolveRangeValues;
            generator.OnResolveQuestionChoices += parser.ResolveQuestionChoices;
            Console.WriteLine(generator.buildRespondentIdsQuery("", result, loaded, false, ProjectId));

            Console.WriteLine("== A quota expression parsed into strata");
            QuotasParser quotas = new QuotasParser(questionnaire, "en");
            // REGION is not among the defined questions. Whenever GetQuotaStratas returns null,
            // the parser's ErrorMessage is printed instead of the strata.
            foreach (string quota in new[] { "GENDER * AGE(1, [2-3])", "GENDER + REGION" })
            {
                DataTable strata = quotas.GetQuotaStratas(quota);
                Console.WriteLine(quota + ":");
                Console.WriteLine(strata == null ? "  " + quotas.ErrorMessage : string.Join(Environment.NewLine, strata.Rows.Cast<DataRow>().Select(r => "  " + r["QtCriterion"] + "  (" + r["QtLabel"] + ")")));
            }

            Console.WriteLine("== A long table read from a text file");
            string file = Path.Combine(Path.GetTempPath(), "brands.txt");
            // Three semicolon-separated rows: a quoted label, a label that contains another
            // semicolon, and a plain label. The output shows how the reader splits each of them.
            File.WriteAllText(file, "1;\"Acme\"\n2;Globex; Inc\n3;Initech\n");
            LongTableTXTReader reader = new LongTableTXTReader(file, LT_TXT_DELIMITOR.SEMICOLON);
            Console.WriteLine("{0}: {1} rows", string.Join(", ", reader.GetColumnNames()), reader.GetDataCount());
            // GetNextData returns null after the last row, which ends the loop.
            for (var row = reader.GetNextData(); row != null; row = reader.GetNextData())
                Console.WriteLine("  " + row["Code"] + " = " + row["Label"]);
            reader.CleanUp();
            File.Delete(file);

            Console.WriteLine("== A respondent upload through the survey-platform gateway");
            DirectoryServerFacade.Initialize();
            IProxy proxy = ProxyFactory.Create(ProxyType.Acuity4, "Demo");
            int moduleId = proxy.GetModuleId(ProjectId);
            Console.WriteLine("module of project {0}: {1}", ProjectId, moduleId);
            // The survey goes into the first folder listed; First() throws if the list is empty.
            proxy.CreateSurvey(new UserInfoDTO { Context = "Demo" }, moduleId, new Survey { Name = "Customer survey", FolderId = proxy.GetUserFolders().Folders.First().Id });
            // The new survey's id is read back from the module settings; .Value throws if SurveyId
            // is still null.
            int surveyId = DirectoryServerFacade.Current.GetA4ModuleSettings(moduleId).SurveyId.Value;
            Console.WriteLine("survey {0} created: {1}", surveyId, proxy.GetSurvey(surveyId).Status);
            try
            {
                // This is the step expected to stop at SQL Server, so its exception is caught and
                // printed instead of ending the run.
                var batch = proxy.UploadRespondents(ProjectId, moduleId, new IRespondent[] { Respondent() }, DateTime.UtcNow.AddDays(-1));
                Console.WriteLine("uploaded: {0} respondents mapped", batch.RespondentIdsMapping.Count());
            }
            catch (Exception ex)
            {
                Console.WriteLine("upload failed: {0}: {1}", ex.GetType().Name, ex.Message);
            }
        }

        /// <summary>
        /// A respondent as the upload task reads it from the project database.
        /// </summary>
        private static IRespondent Respondent()
        {
            // Columns are added in groups by type, and the row values below must follow that
            // order: four strings, six ints, two bools, two dates.
            DataTable table = new DataTable();
            foreach (string column in new[] { "ResRespondent", "Resphone", "ResCodeResult", "RspPin" })
                table.Columns.Add(column, typeof(string));
            foreach (string column in new[] { "ResLanguage", "ResTimeZone", "ManualDialing", "panelistId", "ResLastCompQuest", "DialingMode" })
                table.Columns.Add(column, typeof(int));
            foreach (string column in new[] { "ResCompleted", "ResActive" })
                table.Columns.Add(column, typeof(bool));
            foreach (string column in new[] { "ResCallbackDate", "ResLastCallDate" })
                table.Columns.Add(column, typeof(DateTime));
            // In column order: id, phone, result code, no PIN; language 1, time zone 27, manual
            // dialing 0, no panelist, last questionnaire or dialing mode; not completed, active;
            // no callback; last call now.
            table.Rows.Add("0000000001", "5145550101", "12", null, 1, 27, 0, null, null, null, false, true, null, DateTime.UtcNow);
            // Wrapped in UploadRespondentsTask's nested row type, so the proxy receives the same
            // IRespondent shape the task builds.
            return new UploadRespondentsTask.RespondentDataRow(table.Rows[0]);
        }

        /// <summary>
        /// GENDER (1 Male, 2 Female) and AGE (1 18-34, 2 35-54, 3 55+), set as if read from the system
        /// database (which loads it otherwise).
        /// </summary>
        private static DBQuestionnaire Questionnaire()
        {
            // With nonPublic true, Activator calls the non-public parameterless constructor, so
            // the private fields are filled in by hand below.
            DBQuestionnaire questionnaire = (DBQuestionnaire)Activator.CreateInstance(typeof(DBQuestionnaire), true);
            DataTable questions = new DataTable();
            foreach (string column in new[] { "Alias", "Mask", "LBoundary", "UBoundary" })
                questions.Columns.Add(column, typeof(string));
            foreach (string column in new[] { "ChoiceCount", "CodeWidth", "MaxAnswers", "MatrixNo", "MatrixLength" })
                questions.Columns.Add(column, typeof(int));
            questions.Columns.Add("HasOpenEnd", typeof(bool));
            // Each row gives alias, an empty mask and empty bounds, choice count (2 or 3), code
            // width 1, one answer, no matrix and no open end.
            questions.Rows.Add("GENDER", "", "", "", 2, 1, 1, 0, 0, false);
            questions.Rows.Add("AGE", "", "", "", 3, 1, 1, 0, 0, false);
            Set(questionnaire, "dirsrvQuestionnaire", new DirSrvQuestionnaire());
            Set(questionnaire, "questionAliases", questions);
            foreach (var question in new[] { new[] { "GENDER", "Male", "Female" }, new[] { "AGE", "18-34", "35-54", "55+" } })
            {
                DataTable codes = new DataTable(), labels = new DataTable();
                codes.Columns.Add("Code");
                labels.Columns.Add("code");
                labels.Columns.Add("language");
                labels.Columns.Add("label");
                // The label key is code plus language, which allows one label per code and
                // language.
                labels.PrimaryKey = new[] { labels.Columns["code"], labels.Columns["language"] };
                for (int i = 1; i < question.Length; i++)
                {
                    codes.Rows.Add(i.ToString());
                    labels.Rows.Add(i.ToString(), "en", question[i]);
                }
                // Questions are looked up only after questionAliases is set. AGE, for example,
                // gets codes 1–3 labelled 18-34, 35-54 and 55+ in "en".
                DBQuestion q = questionnaire.GetQuestionByAlias(question[0]);
                Set(q, "choices", codes);
                Set(q, "choicesLabels", labels);
            }
            return questionnaire;
        }

        private static void Set(object _target, string _field, object _value)
        {
            // GetField sees only non-public instance fields of the exact runtime type; a wrong
            // name returns null, and the SetValue call then throws NullReferenceException.
            _target.GetType().GetField(_field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_target, _value);
        }
    }
}
