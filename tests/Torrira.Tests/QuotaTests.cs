/*
 * Builds a two-question questionnaire (GENDER and AGE) in memory by reflection and tests the quota
 * code on it: how the quota parser turns a definition into strata, where it places its errors, how
 * the change manager handles saves that fail, and which choices a question gives. Questionnaire()
 * is called anew in each test, so a test that changes a question's private tables affects no other
 * test.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using NLog;
using NLog.Targets;
using Torrira.Business.Quotas;
using Torrira.Business.SyntaxParser;
using Torrira.Common.SyntaxParser;
using Torrira.Data;
using Xunit;

namespace Torrira.Tests
{
    public class QuotaTests
    {
        /// <summary>
        /// Supplies the questionnaire's private dirsrvQuestionnaire field with a fixed ID of 8 and
        /// a fixed name of "Panel".
        /// </summary>
        private class DirSrvQuestionnaire : DirectoryServer.IVxQuestionnaire
        {
            public uint ID { get { return 8; } }
            public string Name { get { return "Panel"; } }
        }

        /// <summary>
        /// Looks up only the non-public instance fields declared on the target's own runtime type,
        /// not those of a base class; an unknown name makes GetField return null and SetValue
        /// throw.
        /// </summary>
        private static void Set(object _target, string _field, object _value)
        {
            _target.GetType().GetField(_field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_target, _value);
        }

        /// <summary>
        /// GENDER (1 Male, 2 Female) and AGE (1 18-34, 2 35-54, 3 55+), as if read from the
        /// system database.
        /// </summary>
        private static DBQuestionnaire Questionnaire()
        {
            // Passing true lets Activator use a non-public parameterless constructor, so the
            // object is built without its usual arguments.
            DBQuestionnaire questionnaire = (DBQuestionnaire)Activator.CreateInstance(typeof(DBQuestionnaire), true);
            DataTable questions = new DataTable();
            foreach (string column in new[] { "Alias", "Mask", "LBoundary", "UBoundary" })
                questions.Columns.Add(column, typeof(string));
            foreach (string column in new[] { "ChoiceCount", "CodeWidth", "MaxAnswers", "MatrixNo", "MatrixLength" })
                questions.Columns.Add(column, typeof(int));
            questions.Columns.Add("HasOpenEnd", typeof(bool));
            // Values follow the column order above: four empty strings, then ChoiceCount 2 (3 for
            // AGE), CodeWidth 1, MaxAnswers 1, MatrixNo 0, MatrixLength 0 and HasOpenEnd false.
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
                labels.PrimaryKey = new[] { labels.Columns["code"], labels.Columns["language"] };
                // Starts at 1 because question[0] is the alias; the codes are therefore the label
                // positions, so AGE gets 1 "18-34", 2 "35-54" and 3 "55+".
                for (int i = 1; i < question.Length; i++)
                {
                    codes.Rows.Add(i.ToString());
                    labels.Rows.Add(i.ToString(), "en", question[i]);
                }
                // The question is looked up only after questionAliases is set, and its own private
                // tables are filled afterwards.
                DBQuestion q = questionnaire.GetQuestionByAlias(question[0]);
                Set(q, "choices", codes);
                Set(q, "choicesLabels", labels);
                Set(q, "questionData", questions.Select("Alias = '" + question[0] + "'")[0]);
            }
            return questionnaire;
        }

        [Fact]
        public void AQuotaDefinitionGivesOneStratumPerChoiceCombination()
        {
            DBQuestionnaire questionnaire = Questionnaire();
            QuotasParser parser = new QuotasParser(questionnaire, "en");

            // The alias is matched whatever its case and the newline counts as a space. GENDER's 2
            // codes crossed with AGE's 2 groups (1, and the range 2-3 as one group) give 4 strata,
            // and "+ (AGE(3))" appends a fifth. A range becomes an OR of codes with its labels
            // joined by ", ", while crossing joins criteria with AND and labels with " / ".
            DataTable strata = parser.GetQuotaStratas("gender * AGE(1, [2-3])\n + (AGE(3))");

            Assert.False(parser.HasError);
            Assert.Equal(new[]
            {
                "GENDER==1 AND AGE==1|Male / 18-34", "GENDER==1 AND (AGE==2 OR AGE==3)|Male / 35-54, 55+",
                "GENDER==2 AND AGE==1|Female / 18-34", "GENDER==2 AND (AGE==2 OR AGE==3)|Female / 35-54, 55+", "AGE==3|55+"
            }, strata.Rows.Cast<DataRow>().Select(r => r["QtCriterion"] + "|" + r["QtLabel"]));
            // ParseEquation checks the syntax only and returns true when it is valid.
            Assert.True(parser.ParseEquation("GENDER * AGE"));

            // Each stratum's criterion is an equation of the filters.
            foreach (DataRow row in strata.Rows)
            {
                EquationParser equation = new EquationParser(questionnaire);
                equation.ParseEquation((string)row["QtCriterion"]);
                Assert.False(equation.HasError, equation.ParsingErrorMessage);
            }
        }

        [Fact]
        public void ErrorsGiveTheirLineAndColumn()
        {
            QuotasParser parser = new QuotasParser(Questionnaire(), "en");

            // CharPositionInLine counts from 0, while the message counts from 1: in "  AGE(1,)"
            // the ')' is at index 8, shown as 2:9.
            Assert.False(parser.ParseEquation("GENDER *\n  AGE(1,)"));
            Assert.Equal("##Global_Line## 2:9 ')' ##Global_IsInvalid##", parser.ErrorMessage);
            Assert.Equal(2, parser.Line);
            Assert.Equal(8, parser.CharPositionInLine);

            Assert.Null(parser.GetQuotaStratas("GENDER + REGION"));
            Assert.Equal("##Global_Line## 1:10 ##Global_Question## ##Global_Alias## 'REGION' ##StrataDefinitionBySyntax_NotRecognized##", parser.ErrorMessage);

            Assert.False(parser.ParseEquation("AGE(1,\n[2, 4])"));
            Assert.Equal("##Global_Line## 2:5 ##Global_Code## '4' ##StrataDefinitionBySyntax_OfQuestion## 'AGE' ##StrataDefinitionBySyntax_NotRecognized##", parser.ErrorMessage);
        }

        [Fact]
        public void AcceptingChangesGoesOnPastAChangeThatFails()
        {
            // module 22 of the stand-in directory: its SQL Server at 127.0.0.1 is not reached here
            MemoryTarget log = new MemoryTarget { Layout = "${message}" };
            // Keeps only Error-level messages of the Torrira logger; the assertion below also
            // filters on "interviewer 7001", since other errors may be logged too.
            LogManager.Setup().LoadConfiguration(_config => _config.ForLogger("Torrira").FilterMinLevel(LogLevel.Error).WriteTo(log));
            ChangeManager changes = new ChangeManager(22);
            changes.Add(new InterviewerQuotasChange(22, 1, 1, 7001, 10), false);
            changes.Add(new InterviewerQuotasChange(22, 1, 2, 7001, 20), false);

            // The saves of both changes fail, and both are logged in the order they were added, so
            // the first failure does not stop the second, and no change stays pending.
            changes.AcceptAllChanges();

            Assert.False(changes.HasPendingChanges());
            Assert.Equal(new[] { "Error saving change: Stratum 1, interviewer 7001: 10", "Error saving change: Stratum 2, interviewer 7001: 20" },
                log.Logs.Where(_line => _line.Contains("interviewer 7001")));
        }

        [Fact]
        public void ChoicesAreTheLoadedCodesWhateverTheChoiceCountOfTheQuestion()
        {
            // AGE still counts 3 choices, but only codes 1 and 2 are loaded.
            DBQuestion age = Questionnaire().GetQuestionByAlias("AGE");
            // Replaces AGE's codes with 1 and 2 while its ChoiceCount stays 3; GetChoices pairs
            // the loaded codes with their "en" labels, so "55+" does not appear.
            DataTable codes = new DataTable();
            codes.Columns.Add("Code");
            codes.Rows.Add("1");
            codes.Rows.Add("2");
            Set(age, "choices", codes);

            Assert.Equal(new[] { "1|18-34", "2|35-54" }, age.GetChoices("en").Rows.Cast<DataRow>().Select(r => r["Code"] + "|" + r["Label"]));
        }
    }
}
