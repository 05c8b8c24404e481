/*
 * Writes named entries into a shared zip archive, either by copying a stream in 4096-byte chunks
 * or by writing a string as text. Each write locks the archive, so writers on several threads take
 * turns and only one entry is open at a time, which a zip archive being created requires.
 * Backslashes in paths become forward slashes, the separator that zip entry names use.
 */
using System;
using System.IO;
using System.Threading;

namespace Telemetry
{
    public class PackageArchiveWriter : IPackageWriter
    {
        private System.IO.Compression.ZipArchive _archive;

        public PackageArchiveWriter(System.IO.Compression.ZipArchive archive)
        {
            if (archive == null) 
                throw new NullReferenceException();
            _archive = archive;
        }

        public void WritePackage(string path, Stream input, CancellationToken token)
        {
            lock (_archive)
            {
                try
                {
                    // Cancellation is checked before the entry is created and after every chunk
                    // read; it surfaces as a new OperationCanceledException whose message reports
                    // a collection timeout.
                    token.ThrowIfCancellationRequested();
                    path = path.Replace('\\', '/');
                    using (var entry = _archive.CreateEntry(path).Open())
                    {
                        int read;
                        var buffer = new byte[4096];
                        while ((read = input.Read(buffer, 0, 4096)) > 0)
                        {
                            token.ThrowIfCancellationRequested();
                            entry.Write(buffer, 0, read);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    throw new OperationCanceledException("Collection Timeout, Cancelled");
                }

            }

        }

        public void WritePackage(string path, Stream input)
        {
            WritePackage(path, input, CancellationToken.None);
        }

        public void WritePackage(string path, string input)
        {
            lock (_archive)
            {
                path = path.Replace('\\', '/');
                Stream streamEntry = null;
                try
                {
                    streamEntry = _archive.CreateEntry(path).Open();
                    using (var writer = new StreamWriter(streamEntry))
                    {
                        // Once the StreamWriter owns the entry stream, disposing the writer closes
                        // it; clearing the local keeps finally from disposing it again, so finally
                        // only cleans up if the writer could not be created.
                        streamEntry = null;
                        writer.Write(input);
                    }
                }
                finally
                {
                    if (streamEntry != null)
                        streamEntry.Dispose();
                }
            }
        }
    }
}
