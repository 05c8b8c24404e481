using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;

namespace ScoutUtil.Utils.ZipFile
{
    /// <summary>
    /// Zips a folder like System.IO.Compression.ZipFile.CreateFromDirectory, but can be cancelled
    /// between entries and reports its progress in percent.
    /// </summary>
    public static class ZipFile
    {
        public static void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName,
            CompressionLevel compressionLevel, bool includeBaseDirectory)
        {
            CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName, compressionLevel, includeBaseDirectory, CancellationToken.None, null);
        }

        public static void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName,
            CompressionLevel compressionLevel, bool includeBaseDirectory, CancellationToken cancellationToken, IProgress<int> progress)
        {
            var source = new DirectoryInfo(Path.GetFullPath(sourceDirectoryName));
            var basePath = includeBaseDirectory && source.Parent != null ? source.Parent.FullName : source.FullName;
            var entries = source.EnumerateFileSystemInfos("*", SearchOption.AllDirectories).ToList();

            using (var archive = System.IO.Compression.ZipFile.Open(destinationArchiveFileName, ZipArchiveMode.Create))
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var entry = entries[i];
                    var entryName = entry.FullName.Substring(basePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                        .Replace(Path.DirectorySeparatorChar, '/');
                    if (entry is FileInfo)
                    {
                        archive.CreateEntryFromFile(entry.FullName, entryName, compressionLevel);
                    }
                    else if (!((DirectoryInfo)entry).EnumerateFileSystemInfos().Any())
                    {
                        // Only empty folders need an entry of their own.
                        archive.CreateEntry(entryName + "/");
                    }
                    progress?.Report((i + 1) * 100 / entries.Count);
                }

                if (includeBaseDirectory && entries.Count == 0)
                {
                    archive.CreateEntry(source.Name + "/");
                }
            }
        }

        /// <summary>
        /// Unpacks every entry under destinationDirectoryName, replacing files that are there. An
        /// entry that would land outside that folder, or a folder entry with data, stops it.
        /// </summary>
        public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            var destination = Path.GetFullPath(destinationDirectoryName);
            var root = destination.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var archive = System.IO.Compression.ZipFile.OpenRead(sourceArchiveFileName))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.GetFullPath(Path.Combine(destination, entry.FullName));
                    if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException(SR.IO_ExtractingResultsInOutside);
                    }

                    if (Path.GetFileName(path).Length == 0)
                    {
                        if (entry.Length != 0)
                        {
                            throw new IOException(SR.IO_DirectoryNameWithData);
                        }
                        Directory.CreateDirectory(path);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        entry.ExtractToFile(path, true);
                    }
                }
            }
        }
    }
}
