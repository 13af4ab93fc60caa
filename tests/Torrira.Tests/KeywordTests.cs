/*
 * Checks that KeyWordsExtractor counts words case-insensitively across calls, keeping apostrophes
 * and hyphens inside words and dropping other punctuation, and that ResetKeywords empties the
 * counts.
 */
using Torrira.Data.OpenEnd;
using Xunit;

namespace Torrira.Tests
{
    public class KeywordTests
    {
        [Fact]
        public void WordsOfTheTextAreCountedAcrossCalls()
        {
            KeyWordsExtractor extractor = new KeyWordsExtractor();

            extractor.ExtractKeyWords("The price is too high. Don't change the PRICE!");
            extractor.ExtractKeyWords("price-wise, fine");

            Assert.Equal(2, extractor.Keywords["the"]);
            Assert.Equal(2, extractor.Keywords["price"]);
            Assert.Equal(1, extractor.Keywords["don't"]);
            Assert.Equal(1, extractor.Keywords["price-wise"]);
            // Nine distinct words: the, price, is, too, high, don't, change, price-wise, fine.
            Assert.Equal(9, extractor.Keywords.Count);

            extractor.ResetKeywords();
            Assert.Empty(extractor.Keywords);
        }
    }
}
