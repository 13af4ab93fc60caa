/*
 * Unpacks a zip archive, given as a path or a stream, into a directory and returns the full paths
 * of the files it wrote. The path overload opens the file and passes an empty whitelist to the
 * stream overload. The stream overload reads entries one at a time and resolves each to an
 * absolute path. It rejects any entry that resolves outside the output directory, recreates
 * directories, and copies file data in 2048-byte blocks. When a whitelist is given, entries whose
 * extension is not on it are skipped and left out of the returned list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Torrira.Business.Exceptions;

namespace Torrira.Business.Compression
{
    /// <summary>
    /// Extracts zip archives.
    /// </summary>
    public class FileCompression
    {
        /// <summary>
        /// Unzip compressed files.
        /// </summary>
        /// <param name="archiveFileName">zip archive file name</param>
        /// <param name="outputDirectory">destination directory. Should be absolute path.</param>
        public static List<string> ExtractArchive(string archiveFileName, string outputDirectory)
        {
            var files = new List<string>();
            // A missing archive is not an error: the method returns an empty list.
            if (File.Exists(archiveFileName))
            {
                files = FileCompression.ExtractArchive(File.OpenRead(archiveFileName), outputDirectory, string.Empty);
            }
            return files;
        }

        /// <summary>
        /// Unzip compressed files.
        /// </summary>
        /// <param name="file">zip file stream</param>
        /// <param name="outputDirectory">destination directory. Should be absolute path.</param>
        public static List<string> ExtractArchive(Stream file, string outputDirectory, string whiteListExtensions)
        {
            List<string> files = new List<string>();
            // An empty stream yields an empty list without creating the output directory.
            if (file.Length > 0)
            {
                if (outputDirectory.Length > 0)
                {
                    Directory.CreateDirectory(outputDirectory);
                }

                using (ZipInputStream inputStream = new ZipInputStream(file))
                {
                    ZipEntry entry;
                    while ((entry = inputStream.GetNextEntry()) != null)
                    {
                        string fullFileName = entry.Name;
                        var ext = Path.GetExtension(fullFileName);
                        if (outputDirectory.Length > 0)
                        {
                            // Path.Combine joins the entry name onto the output directory. An
                            // empty output directory leaves the name relative to the current
                            // directory.
                            fullFileName = Path.Combine(outputDirectory, entry.Name);
                        }
                        else
                        {
                            fullFileName = entry.Name;
                        }

                        // GetFullPath collapses ".." segments, so an entry "../x.txt" with output
                        // "C:\out" resolves to "C:\x.txt", which fails the prefix test below. The
                        // trailing separator added to the directory keeps a sibling path such as
                        // "C:\out2\a" from matching "C:\out".
                        fullFileName = Path.GetFullPath(fullFileName);
                        if (!fullFileName.StartsWith(Path.GetFullPath(outputDirectory + Path.DirectorySeparatorChar)))
                        {
                            throw new LocalizableException("ZIPSlipError", outputDirectory);
                        }

                        // Directory entries are created but never added to the returned list.
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(fullFileName);
                            continue;
                        }

                        // Parent folders are created for file entries too, because an archive need
                        // not contain a separate entry for each directory.
                        Directory.CreateDirectory(Path.GetDirectoryName(fullFileName));

                        // Any existing file at the target path is removed before the whitelist
                        // check, so it is gone even if this entry is then skipped.
                        File.Delete(fullFileName);
                        // The whitelist is a list of extensions separated by commas, semicolons,
                        // bars or spaces, each compared whole and case-insensitively. An entry
                        // with no extension does not pass. A null or blank whitelist lets
                        // every entry through.
                        if (string.IsNullOrWhiteSpace(whiteListExtensions) || IsExtensionAllowed(ext, whiteListExtensions))
                        {
                            using (var outputStream = File.Create(fullFileName))
                            {
                                // Each Read returns up to 2048 bytes of the current entry's
                                // uncompressed data, and 0 at the end of that entry.
                                int size = 2048;
                                byte[] data = new byte[2048];
                                int totalBytes = 0;

                                while (true)
                                {
                                    try
                                    {
                                        size = inputStream.Read(data, 0, data.Length);
                                        if (size > 0)
                                        {
                                            outputStream.Write(data, 0, size);
                                            totalBytes += size;
                                            continue;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    catch (System.ArgumentOutOfRangeException) // for some zip archives file.Length != inputStream Length!
                                    {
                                        // If the exception comes before any byte was written, the
                                        // entry is kept as an empty file and is still listed.
                                        // After partial output the exception is rethrown.
                                        if (totalBytes == 0)
                                        {
                                            break;
                                        }
                                        throw;
                                    }
                                    catch (Exception ex)
                                    {
                                        throw ex;
                                    }
                                }
                            }

                            files.Add(fullFileName);
                        }
                    }
                }
            }
            return files;
        }

        private static bool IsExtensionAllowed(string ext, string whiteListExtensions)
        {
            // Path.GetExtension returns an empty string for a name without a dot, so such entries
            // are rejected.
            if (string.IsNullOrEmpty(ext))
            {
                return false;
            }
            foreach (var allowed in whiteListExtensions.Split(new[] { ',', ';', '|', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Leading dots are stripped on both sides, so ".txt", "txt" and "TXT" all match an
                // entry "a.txt". For "data.tar.gz" only ".gz" is compared.
                if (string.Equals(allowed.Trim().TrimStart('.'), ext.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
