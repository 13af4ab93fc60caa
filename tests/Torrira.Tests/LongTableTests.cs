/*
 * Writes a zip holding one semicolon-delimited text file and reads it with LongTableTXTReader. The
 * test checks the Code and Label columns, the count of data lines, the stripping of quotes, a code
 * cut to 20 characters, and the removal of the zip and of the extracted file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torrira.Business.LongTable.DataReader;
using Xunit;

namespace Torrira.Tests
{
    public class LongTableTests
    {
        [Fact]
        public void ReadsCodesAndLabelsFromAZippedTextFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string zip = Path.Combine(dir, "brands.zip");
            File.WriteAllBytes(zip, CompressionTests.Zip("brands.txt", "1;\"Acme\"\n\nno delimiter\n\"0123456789012345678901\";Globex; Inc\n").ToArray());
            LongTableTXTReader reader = new LongTableTXTReader(zip, LT_TXT_DELIMITOR.SEMICOLON);

            Assert.Equal(new[] { "Code", "Label" }, reader.GetColumnNames());
            Assert.Equal(2, reader.GetDataCount());
            // The reader deletes the zip once it has extracted it.
            Assert.False(File.Exists(zip));
            Assert.Equal(new Dictionary<string, string> { { "Code", "1" }, { "Label", "Acme" } }, reader.GetNextData());
            // GetDataCount reported 2, yet three reads are needed: the empty line is skipped, and
            // the line without a delimiter yields null.
            Assert.Null(reader.GetNextData());
            // Only the first semicolon splits, so the label keeps "; Inc", and the 22-character
            // code keeps its first 20.
            Assert.Equal(new Dictionary<string, string> { { "Code", "01234567890123456789" }, { "Label", "Globex; Inc" } }, reader.GetNextData());
            reader.CleanUp();
            Assert.False(File.Exists(Path.Combine(dir, "brands.txt")));
        }
    }
}
