/*
 * Covers the filter library: a FilterDefinition's round trip through XML and Clone,
 * EquationParser's error reports through its OnErrorGenerated and OnExceptionGenerated events, and
 * the respondent SQL that RespondentFilterGenerator builds from a parsed equation plus the
 * filter's case, call-back and interviewer settings. The parser's DBQuestionnaire is made without
 * a database, by its non-public constructor and two private fields set by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using DirectoryServer;
using Torrira.Common.FilterLib;
using Torrira.Common.SyntaxParser;
using Torrira.Data;
using Torrira.Parser;
using Xunit;

namespace Torrira.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Gives the questionnaire the fixed id 7 and name "Survey".
        /// </summary>
        private class DirSrvQuestionnaire : IVxQuestionnaire
        {
            public uint ID { get { return 7; } }
            public string Name { get { return "Survey"; } }
        }

        /// <summary>
        /// A questionnaire with Q1 (choices 1-3) and AGE (numeric), its tables set as if read from
        /// the system database.
        /// </summary>
        private static DBQuestionnaire Questionnaire()
        {
            // The true argument allows the non-public constructor, so no database read takes
            // place.
            DBQuestionnaire questionnaire = (DBQuestionnaire)Activator.CreateInstance(typeof(DBQuestionnaire), true);
            DataTable questions = new DataTable();
            foreach (string column in new[] { "Alias", "Mask", "LBoundary", "UBoundary" })
                questions.Columns.Add(column, typeof(string));
            foreach (string column in new[] { "ChoiceCount", "CodeWidth", "MaxAnswers", "MatrixNo", "MatrixLength" })
                questions.Columns.Add(column, typeof(int));
            questions.Columns.Add("HasOpenEnd", typeof(bool));
            // Values follow the column order above: Q1 has no mask and 3 choices; AGE has mask $N,
            // bounds 0 and 99 and a code width of 2.
            questions.Rows.Add("Q1", "", "", "", 3, 1, 1, 0, 0, false);
            questions.Rows.Add("AGE", "$N", "0", "99", 0, 2, 1, 0, 0, false);
            Set(questionnaire, "dirsrvQuestionnaire", new DirSrvQuestionnaire());
            Set(questionnaire, "questionAliases", questions);
            return questionnaire;
        }

        private static void Set(object _target, string _field, object _value)
        {
            // GetField returns null for an unknown name, so a renamed field shows up here as a
            // NullReferenceException.
            _target.GetType().GetField(_field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_target, _value);
        }

        [Fact]
        public void FilterSavedAsXmlLoadsBackWithItsCriteria()
        {
            // GetFinalEquation wraps Equation and CaseRestrictionCriterion each in parentheses and
            // joins them with AND.
            FilterDefinition filter = new FilterDefinition { FilterID = 4, FilterTitle = "Late calls", Equation = "Q1=1", CaseRestrictionCriterion = "AGE>=18" };
            filter.RespondentCase = RespondentFilterParameters.CaseEnumeration.Completed;
            // The dialing mode is set by its number, which the round trip must keep as 2.
            filter.DialingMode = (RespondentFilterParameters.DialingModeEnum)2;
            filter.LastCallDateTime.SetStartDate(new DateTime(2024, 3, 1));
            filter.ResultCodes.Add("12");
            filter.ResultCodes.Add("15");
            filter.keywordFilter.Add("price");

            FilterDefinition loaded = new FilterDefinition();
            loaded.SetFilterDefinitionFromXML(filter.GetXMLFilterDefinition());
            // The clone is taken from the loaded copy, so the loop checks XML loading and Clone
            // with the same assertions.
            FilterDefinition copy = (FilterDefinition)loaded.Clone();

            foreach (FilterDefinition f in new[] { loaded, copy })
            {
                Assert.Equal("Late calls", f.FilterTitle);
                Assert.Equal("(Q1=1) AND (AGE>=18)", f.GetFinalEquation());
                Assert.Equal(RespondentFilterParameters.CaseEnumeration.Completed, f.RespondentCase);
                Assert.Equal(2, (int)f.DialingMode);
                // TimeSlotMode was never set and comes back as All.
                Assert.Equal(RespondentFilterParameters.TimeSlotModeEnum.All, f.TimeSlotMode);
                Assert.Equal(new DateTime(2024, 3, 1), f.LastCallDateTime.StartDate());
                Assert.Equal(new List<string> { "12", "15" }, f.ResultCodes.Values);
                Assert.Equal(new List<string> { "price" }, f.keywordFilter);
                Assert.False(f.IsEmpty);
            }
            Assert.True(new FilterDefinition().IsEmpty);
        }

        [Fact]
        public void UnknownAliasAndChoiceAreReportedThroughTheCallbacks()
        {
            EquationParser parser = new EquationParser(Questionnaire());
            List<string> errors = new List<string>();
            parser.OnErrorGenerated += (p, message) => errors.Add(message);

            // Q1=#1-#2 passes; QX, at the 15th character, is unknown, and #4 exceeds Q1's 3
            // choices, giving two errors in text order.
            ParsingResult result = parser.ParseEquation("Q1=#1-#2 AND (QX=1 OR Q1=#4)");

            Assert.True(parser.HasError);
            Assert.Equal(2, errors.Count);
            // Errors holds the messages as raised, and ParsingErrorMessage joins them, each
            // followed by CRLF.
            Assert.Equal(errors, result.Errors);
            Assert.Contains("1:15 ##Global_Question## ##Global_Alias## 'QX'", errors[0]);
            Assert.Contains("'#4' ##StrataDefinitionBySyntax_OfQuestion## 'Q1'", errors[1]);
            Assert.Equal(string.Join("", errors.ConvertAll(e => e + "\r\n")), parser.ParsingErrorMessage);
        }

        [Fact]
        public void SyntaxErrorStopsTheParseThroughTheExceptionCallback()
        {
            // With no questionnaire only syntax is checked, so the unknown Q2 and Q3 in the last
            // parse raise nothing.
            EquationParser parser = new EquationParser((DBQuestionnaire)null);
            RecognitionExceptionWrapper error = null;
            parser.OnExceptionGenerated += (p, e) => error = e;

            // The missing ')' is reported at position 13, the length of the text, that is at its
            // end.
            Assert.Single(parser.ParseEquation("(Q1=1 OR Q2=2").Errors);
            Assert.True(parser.HasError);
            Assert.Equal(13, error.CharPositionInLine);
            Assert.Contains("')' expected", error.Message);
            // A comparison against a list of numbers is rejected; the message lands in
            // ParsingErrorMessage.
            parser.ParseEquation("AGE < 1,2");
            Assert.Contains("1:7 '<' compares with one number", parser.ParsingErrorMessage);
            // Lower-case and/not, <> on quoted text and decimal numbers all parse without error.
            Assert.Empty(parser.ParseEquation("Q1=1 and not (Q2<>'a b' or Q3>=2.5)").Errors);
        }

        [Fact]
        public void FilterGivesTheRespondentSql()
        {
            EquationParser parser = new EquationParser(Questionnaire());
            RespondentFilterGenerator generator = new RespondentFilterGenerator();
            // For a range such as #2-#3 the handler supplies the codes 2 and 3 with texts B and C,
            // which become IN (N'B',N'C').
            generator.OnResolveRangeValues += (alias, range, list) => { list.Add(2, "B"); list.Add(3, "C"); };
            // Q1's choices A, B and C restrict the <> test, giving NOT IN (N'B') AND IN
            // (N'A',N'B',N'C').
            generator.OnResolveQuestionChoices += (alias, list) => list.AddRange(new[] { "A", "B", "C" });
            // A bias of -5 hours becomes DATEADD(minute, -300, …) on the call-back date, compared
            // with the start date and time combined into one timestamp.
            FilterDefinition filter = new FilterDefinition { UserGMTHourBias = -5 };
            filter.RespondentCase = RespondentFilterParameters.CaseEnumeration.NotCompleted;
            filter.CallBackDateTime.SetStartDate(new DateTime(2024, 3, 1));
            filter.CallBackDateTime.SetStartTime(new DateTime(1, 1, 1, 8, 30, 0));
            filter.InterviewerIds.Add("7");
            // The "NULL" entry becomes ResIntervCall IS NULL instead of a compared value.
            filter.InterviewerIds.Add("NULL");

            // AGE has a numeric mask, so its test casts the answer to float only when ISNUMERIC
            // says it is a number; $Q==5 compares the respondent id itself.
            string sql = generator.buildRespondentIdsQuery("", parser.ParseEquation("(Q1=#2-#3 OR AGE>=18) AND Q1<>B AND NOT $Q==5"), filter, false, 22);

            Assert.Equal("select resps.ResRespondent from Respondent resps WITH(NOLOCK) WHERE "
                + "(((resps.ResRespondent IN (SELECT RpsRespondent FROM Response WITH(NOLOCK) WHERE RpsQuestion = N'Q1' AND RpsType = 0 AND RpsContent IN (N'B',N'C')))"
                + " OR (resps.ResRespondent IN (SELECT RpsRespondent FROM Response WITH(NOLOCK) WHERE RpsQuestion = N'AGE' AND RpsType = 0 AND CASE WHEN ISNUMERIC(RpsContent) = 1 THEN CAST(RpsContent AS float) END >= 18)))"
                + " AND (resps.ResRespondent IN (SELECT RpsRespondent FROM Response WITH(NOLOCK) WHERE RpsQuestion = N'Q1' AND RpsType = 0 AND RpsContent NOT IN (N'B') AND RpsContent IN (N'A',N'B',N'C')))"
                + " AND NOT (resps.ResRespondent IN (N'5')))"
                + " AND resps.ResCompleted = 0 AND DATEADD(minute, -300, resps.ResCallbackDate) >= '2024-03-01T08:30:00'"
                + " AND (ResIntervCall=N'7' OR ResIntervCall IS NULL)", sql);
            // An empty equation and a new filter add no WHERE, and the count query wraps the plain
            // select.
            Assert.Equal("SELECT COUNT(*) FROM (\r\nselect resps.ResRespondent from Respondent resps WITH(NOLOCK) ) Respondent",
                generator.buildRespondentCountQuery("", parser.ParseEquation(""), new FilterDefinition()));
        }
    }
}
