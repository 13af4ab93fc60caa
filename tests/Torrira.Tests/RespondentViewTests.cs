/*
 * Checks how KeyWordFilter turns its keyword entries into a SQL condition on a given column.
 */
using Torrira.Business.Respondents.Views;
using Xunit;

namespace Torrira.Tests
{
    public class RespondentViewTests
    {
        [Fact]
        public void KeywordsBecomeLikeConditionsOrWithinAnEntryAndAcrossEntries()
        {
            KeyWordFilter filter = new KeyWordFilter();
            KeyWordFilter_OrEntrie first = new KeyWordFilter_OrEntrie { " price ", "o'clock" };
            filter.Add(first);
            filter.Add(new KeyWordFilter_OrEntrie { "late" });

            // Each keyword is trimmed, its quote doubled and wrapped as N'%...%'; keywords are
            // joined by OR within an entry and entries by AND.
            Assert.Equal("(r.text like N'%price%' OR r.text like N'%o''clock%') AND (r.text like N'%late%')", filter.ToSqlFilter("r.text"));
            // An entry without keywords adds nothing.
            filter.Add(new KeyWordFilter_OrEntrie());
            Assert.Equal("(r.text like N'%price%' OR r.text like N'%o''clock%') AND (r.text like N'%late%')", filter.ToSqlFilter("r.text"));
            // A filter with no entries gives an empty string rather than a condition.
            Assert.Equal("", new KeyWordFilter().ToSqlFilter("r.text"));
        }
    }
}
