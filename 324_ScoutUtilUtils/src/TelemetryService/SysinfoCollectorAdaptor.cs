/*
 * Lets the telemetry collector write its package files straight into the current session's
 * collection folder as text. UploadContext.collectionFolder must be set first, which
 * UploadContext.Reset does.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Telemetry;

namespace ScoutUtil.Utils.TelemetryService
{
    public class SysinfoCollectorAdaptor
    {
        public class FileSystemPackageWriter : IPackageWriter
        {
            /// <summary>
            /// The cancellable overload is not supported and always throws.
            /// </summary>
            public void WritePackage(string path, Stream input, CancellationToken token)
            {
                throw new NotSupportedException();
            }

            public void WritePackage(string path, Stream input)
            {
                // Decodes the whole stream as UTF-8, then hands the text to the string overload.
                using (StreamReader source = new StreamReader(input, Encoding.UTF8))
                {
                    var input2 = source.ReadToEnd();
                    WritePackage(path, input2);
                }
            }

            public void WritePackage(string path, string input)
            {
                File.WriteAllText(Path.Combine(UploadContext.collectionFolder, path), input);
            }


            // singleton instance
            public static FileSystemPackageWriter Instance { get; } = new FileSystemPackageWriter();
        }
    }
}
