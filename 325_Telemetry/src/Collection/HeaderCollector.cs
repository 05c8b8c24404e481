/*
 * Serializes context.Header to JSON and writes it to the package as "header.json". The JSON goes
 * into a MemoryStream first. The StreamWriter uses leaveOpen true and the JsonTextWriter uses
 * CloseOutput false, so disposing both writers flushes the text but keeps the stream usable.
 */
namespace Telemetry.Collection
{
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Text;
    using Newtonsoft.Json;

    [Export(typeof(ICollector))]
    public class HeaderCollector : ICollector
    {
        public string CollectorID
        {
            get { return "header"; }
        }

        public string ZipEntryName
        {
            get { return "header.json"; }
        }

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                JsonSerializer serializer = new JsonSerializer();
                using (StreamWriter sw = new StreamWriter(ms, new UTF8Encoding(false, true), 1024, true) { AutoFlush = true })
                using (JsonTextWriter writer = new JsonTextWriter(sw) { CloseOutput = false })
                {
                    serializer.Serialize(writer, context.Header);
                }
                // Rewinds so WritePackage reads the JSON from its first byte instead of from the
                // end.
                ms.Seek(0, SeekOrigin.Begin);
                packageWriter.WritePackage(ZipEntryName, ms);
            }
        }
    }
}
