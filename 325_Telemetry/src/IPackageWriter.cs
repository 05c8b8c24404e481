/*
 * Writes a package entry at a path from a stream, optionally cancellable, or from a string.
 */
using System.IO;
using System.Threading;

namespace Telemetry
{
    public interface IPackageWriter
    {
        void WritePackage(string path, Stream input, CancellationToken token);
        void WritePackage(string path, Stream input);
        void WritePackage(string path, string input);
    }
}
