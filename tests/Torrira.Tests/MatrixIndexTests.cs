/*
 * Checks MatrixIndex and MatrixList: level values written as "2-3" pack into one number and a
 * row-major position within the given level sizes, and can be read back level by level. MatrixList
 * enumerates every index of its sizes in order.
 */
using System;
using System.Linq;
using Torrira.Business.Questionnaire;
using Xunit;

namespace Torrira.Tests
{
    public class MatrixIndexTests
    {
        [Fact]
        public void LevelValuesPackIntoOneValueAndARowMajorPosition()
        {
            MatrixIndex index = new MatrixIndex("2-3", new[] { 3, 4 });
            // Worked: 20003 is 2 * 10000 + 3, and position 7 is (2 - 1) * 4 + 3 for sizes 3 and 4,
            // counting from 1.
            Assert.Equal(20003, index.Value);
            Assert.Equal(7, index.Position);
            Assert.False(index.IsLast);
            index.SetLevelValue(1, 3);
            index.SetLevelValue(2, 4);
            Assert.Equal("3-4", index.ToString());
            Assert.True(index.IsLast);

            // Built from the packed value alone, without sizes; a level that was not packed reads
            // as 0.
            MatrixIndex packed = new MatrixIndex(20003);
            Assert.Equal(new[] { 2, 3, 0 }, new[] { packed.GetLevelValue(1), packed.GetLevelValue(2), packed.GetLevelValue(3) });
            Assert.Equal("_2_3", packed.ToString("_", true));

            MatrixList list = new MatrixList(new[] { 2, 3 });
            Assert.Equal(6, list.Count);
            Assert.Equal(new[] { "1-1", "1-2", "1-3", "2-1", "2-2", "2-3" }, list.Cast<MatrixIndex>().Select(m => m.ToString()));
            // list[4] is "2-2", at (2 - 1) * 3 + 2 = 5.
            Assert.Equal(5, list[4].Position);

            // A zero level value throws ArgumentOutOfRangeException, while a value past its
            // level's size or a level number past the sizes throws a plain Exception.
            Assert.Throws<ArgumentOutOfRangeException>(() => new MatrixIndex("0-1", new[] { 3, 4 }));
            Assert.Throws<Exception>(() => new MatrixIndex("4-1", new[] { 3, 4 }));
            Assert.Throws<Exception>(() => index.SetLevelValue(5, 1));
        }
    }
}
