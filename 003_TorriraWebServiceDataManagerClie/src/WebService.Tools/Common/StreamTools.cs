using System.IO;
using System.IO.Compression;

namespace Torrira.WebService.Tools.Common
{
    /// <summary>
    /// GZip compression of transferred files; the questionnaire server uses the same format.
    /// </summary>
    public static class StreamTools
    {
        /// <summary>
        /// Compresses a file into a new memory stream, left positioned at its end.
        /// </summary>
        public static void UnCompressedFileToCompressedMemoryStream(string _fileName, out MemoryStream _compressedStream, FileShare _fileShare)
        {
            _compressedStream = new MemoryStream();
            using (FileStream source = new FileStream(_fileName, FileMode.Open, FileAccess.Read, _fileShare))
            using (GZipStream zip = new GZipStream(_compressedStream, CompressionMode.Compress, true))
            {
                source.CopyTo(zip);
            }
        }

        /// <summary>
        /// Writes the decompressed content of a stream, read from its current position, into a file.
        /// </summary>
        public static void CompressedStreamToUnCompressedFile(Stream _compressedStream, string _fileName)
        {
            using (GZipStream zip = new GZipStream(_compressedStream, CompressionMode.Decompress, true))
            using (FileStream target = new FileStream(_fileName, FileMode.Create, FileAccess.Write))
            {
                zip.CopyTo(target);
            }
        }
    }
}
