/*
 * Writes trace items as JSON into size-capped files in a cache folder and prunes the oldest files
 * once the folder grows past a limit. SaveTraceToFile first calls CalcTraceFilePathToWrite, which
 * either keeps appending to currentWritingFile or starts a new timestamped file. It then reads
 * items from a buffer segment, decompressing it when asked, and appends them comma-separated.
 * SetCurrentTraceSize recomputes currentTraceSize from disk and picks the newest file as the
 * append target, and CleanTraceFiles calls it after deleting. "Newest" everywhere means the
 * highest full name, which works because the names embed a sortable timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.IO.Compression;
using Newtonsoft.Json;

namespace Telemetry.Tracing
{
    public class TraceCache
    {
        #region Private members

        /// <summary>
        /// Resolved once per instance and used both to build new file names and in every search
        /// pattern, so only files carrying this host name are counted, listed or deleted.
        /// </summary>
        private string MachineName = Dns.GetHostName();

        private const string filePrefix = "traces";
        private const string fileExtension = ".json";
        /// <summary>
        /// The fixed-width timestamp down to milliseconds makes name order match creation order.
        /// </summary>
        private const string timestampFormat = "yyyyMMddHHmmssfff";
        private string currentWritingFile;

        #endregion

        #region Public members
        /// <summary>
        /// A running byte total: SaveTraceToFile adds each appended chunk to it, and
        /// SetCurrentTraceSize replaces it with the size measured on disk.
        /// </summary>
        public long currentTraceSize { get; private set; }

        public bool CalcTraceFilePathToWrite(string cacheLocation, long maxSizePerFile)
        {
            bool createdNewFile = false;
            // If there is a file already, keep using it unless it has reached the size limit.
            if (!String.IsNullOrEmpty(currentWritingFile))
            {
                try
                {
                    if (new FileInfo(Path.GetFullPath(Path.Combine(cacheLocation, currentWritingFile))).Length >= maxSizePerFile)
                    {
                        currentWritingFile = null;
                    } 
                }
                catch (Exception)
                {
                    currentWritingFile = null;
                }
            }
            if (String.IsNullOrEmpty(currentWritingFile))
            {
                // First init on tracefile
                var newFileName = GetFileName();
                // Produces a name such as traces-<host>-<timestamp>.json.
                currentWritingFile = Path.GetFullPath(Path.Combine(cacheLocation, newFileName));
                createdNewFile = true;
            }

            return createdNewFile;
        }

        public void SaveTraceToFile(string cacheLocation, CompressedBufferSegment bufferSegment, bool isCompressed, long maxSizePerFile)
        {
            // True means the target file is new and holds nothing, so no separating comma goes
            // before this batch.
            var createdNewFile = CalcTraceFilePathToWrite(cacheLocation, maxSizePerFile);
            
            // Save to tempMemory cause we need to work on the file and in case of an error we won't be able to close it correctly.
            var tempMemory = new MemoryStream();
            // Open file for write
            using (var fileStream = new FileStream(currentWritingFile, FileMode.Append))
            {
                using (StreamWriter writerToMem = new StreamWriter(tempMemory))
                {
                    try
                    {
                        // Use JsonTextWriter in raw mode so we can manually add commas.
                        var writer = new JsonTextWriter(writerToMem);
                        var serializer = new JsonSerializer();

                        if (!createdNewFile)
                        {
                            // Separates this batch from the items already written by earlier
                            // calls.
                            writer.WriteRaw(",");
                        }
                        // Rewinds the segment so reading starts at the opening bracket of the
                        // array.
                        bufferSegment.Seek(0, SeekOrigin.Begin);

                        StreamReader reader = null;

                        if (isCompressed)
                        {
                            reader = new StreamReader(new GZipStream(bufferSegment, CompressionMode.Decompress));
                        }
                        else
                        {
                            reader = new StreamReader(bufferSegment);
                        }

                            var readerReader = new JsonTextReader(reader);

                            // Move forward to first token (StartArray)
                            readerReader.Read();
                            // Move forward to skip StartArray so we won't write an extra array to the file.
                            readerReader.Read();

                            // Stays false until one item has been written, so commas go only
                            // between items in this batch.
                            bool firstItem = false;

                            while (true)
                            {
                                if (readerReader.TokenType == JsonToken.EndArray)
                                {
                                    break;
                                }

                                var ti = serializer.Deserialize<TraceItem>(readerReader);
                                // Deserialize stops on the item's last token, so this Read moves
                                // on to the next item or to the EndArray that ends the loop.
                                readerReader.Read();

                                if (firstItem)
                                {
                                    writer.WriteRaw(",");
                                }
                                firstItem = true;

                                serializer.Serialize(writer, ti);
                            }
                            writer.Flush();
                            // Everything is built in memory first, so an exception while parsing
                            // reaches the catch before anything is copied, and the file is left
                            // untouched.
                            tempMemory.Position = 0;
                            tempMemory.CopyTo(fileStream);
                            currentTraceSize += tempMemory.Length;
                    }
                    catch(Exception e)
                    {
                        // The error is logged and swallowed, so callers get no signal that the
                        // batch was dropped.
                        Trace.WriteLine("Could not save trace", e.Message);
                    }
                }
            }
        }

        public void CleanTraceFiles(string cacheLocation, long dataSizeLimit)
        {
            // Sorted newest first, so the size budget is spent on the most recent files.
            var filesOrdered = new DirectoryInfo(cacheLocation).GetFiles(filePrefix + "-" + MachineName + "*" + fileExtension).OrderByDescending(f => f.FullName).ToArray();

            // if there are no files then nothing to do.
            if (filesOrdered == null || filesOrdered.Length == 0)
            {
                return;
            }

            long filesSize = 0;
            foreach (var file in filesOrdered)
            {
                try
                {
                    filesSize += file.Length;

                    // The sum builds up from the newest file. With a limit of 10 and sizes 4, 5
                    // and 3, the sums are 4, 9 and 12, so only the third, oldest file is deleted.
                    // Once the limit is passed, every older file is deleted as well.
                    if (filesSize > dataSizeLimit)
                    {
                        File.Delete(file.FullName);
                        Trace.WriteLine("Deleted File: " + file.FullName);
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Failed to cleanup: " + file.FullName + e.Message);
                }
            }

            // Set the size according to the actual size on disk
            SetCurrentTraceSize(cacheLocation);
        }
        
        public FileInfo[] GetTraceFiles(string cacheLocation)
        {
            // Uses the same name pattern as the cleanup, so only this host's files are returned.
            var filesInCacheFolder = new DirectoryInfo(cacheLocation).GetFiles(filePrefix + "-" + MachineName + "*" + fileExtension);

            // We need the filesInCacheFolder ordered because we start reading from them from newest to oldest
            // Also, we are skipping empty files - Currently we don't need them
            return filesInCacheFolder.OrderByDescending(f => f.FullName).Where(f => f.Length > 0).ToArray();
        }

        public void SetCurrentTraceSize(string cacheLocation)
        {
            var filesInCacheFolder = new DirectoryInfo(cacheLocation).GetFiles(filePrefix + "-" + MachineName + "*" + fileExtension);
            currentTraceSize = filesInCacheFolder.Sum(f => f.Length);
            // If we have files already, mark the newest to be used
            if (filesInCacheFolder.Length > 0)
            {
                // Subsequent saves keep appending to this file, starting with a comma, until it
                // reaches the size cap.
                currentWritingFile = filesInCacheFolder.OrderByDescending(f => f.FullName).First().FullName;
            }
            else
            {
                // With no files left, the next save creates a new one.
                currentWritingFile = null;
            }
        }

        #endregion
        #region Private methods
        private string GetFileName()
        {
            var components = new[] {
                Path.GetFileNameWithoutExtension(filePrefix),
                MachineName,
                DateTime.Now.ToString(timestampFormat)
            };
            // The name parts are joined with hyphens, and the extension comes from the constant,
            // including its dot.
            return String.Join("-", components) + Path.GetExtension(fileExtension);
        }
        #endregion
    }
}
