/*
 * Checks FileCompression.ExtractArchive on archives built in memory: entries whose extension is on
 * the list are written under the target folder, keeping the archive's subfolders, and an entry
 * whose path climbs out of the folder raises a LocalizableException.
 */
using System;
using System.IO;
using System.IO.Compression;
using Torrira.Business.Compression;
using Torrira.Business.Exceptions;
using Xunit;

namespace Torrira.Tests
{
    public class CompressionTests
    {
        /// <summary>
        /// Arguments alternate entry name and text, so an odd count throws on the last name;
        /// leaveOpen keeps the stream usable after the archive is disposed, and disposal writes the
        /// archive's directory.
        /// </summary>
        internal static MemoryStream Zip(params string[] _namesAndTexts)
        {
            MemoryStream stream = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                for (int i = 0; i < _namesAndTexts.Length; i += 2)
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(_namesAndTexts[i]).Open()))
                        writer.Write(_namesAndTexts[i + 1]);
            // Rewinds so the reader starts at the beginning of the archive just written.
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void ExtractsTheWhitelistedEntriesAndRefusesAnEntryOutsideTheFolder()
        {
            // The "out" subfolder makes "../evil.txt" point into the GUID folder, a place the
            // final assertion can check without touching shared folders.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "out");

            // ".txt,.csv" is a comma-separated extension list: b.exe is neither written nor
            // returned, so the result lists a.txt alone.
            var files = FileCompression.ExtractArchive(Zip("a.txt", "alpha", "b.exe", "MZ"), dir, ".txt,.csv");
            Assert.Equal(new[] { Path.Combine(dir, "a.txt") }, files);
            Assert.Equal("alpha", File.ReadAllText(files[0]));
            Assert.False(File.Exists(Path.Combine(dir, "b.exe")));

            // An entry in a folder of the archive goes into that folder, made as needed.
            files = FileCompression.ExtractArchive(Zip("sub/c.txt", "gamma"), dir, ".txt,.csv");
            Assert.Equal(new[] { Path.Combine(dir, "sub", "c.txt") }, files);
            Assert.Equal("gamma", File.ReadAllText(files[0]));

            // A name climbing out of dir fails with error code ZIPSlipError, and nothing is
            // written beside dir.
            var e = Assert.Throws<LocalizableException>(() => FileCompression.ExtractArchive(Zip("../evil.txt", "x"), dir, ""));
            Assert.Equal("ZIPSlipError", e.ErrorCode);
            Assert.False(File.Exists(Path.Combine(dir, "..", "evil.txt")));
        }
    }
}
