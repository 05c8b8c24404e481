/*
 * Takes a snapshot of the running processes as JSON and stores it as one package entry. Collect
 * maps each process to its name and id and serializes that list with JavaScriptSerializer. It then
 * passes the string to the package writer, journaling the start, the end of enumeration and the
 * write.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Web.Script.Serialization;
using Telemetry.Tracing;

namespace Telemetry.Collection
{
    [Export(typeof(ICollector))]
    public class ProcessCollector : ICollector
    {
        public string CollectorID
        {
            get { return "process"; }
        }

        public string ZipEntryName
        {
            get { return "process.json"; }
        }

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            context.Journal.AddMessage("Process", "Starting process enumeration.");

            // Select is lazy, so each process's name and id are read only when the serializer
            // enumerates d.
            var d =  Process.GetProcesses().Select(p => new {ProcessName = p.ProcessName, Id = p.Id});

            var serializer = new JavaScriptSerializer();
            var processIdsAsString = serializer.Serialize(d);

          
            context.Journal.AddMessage("Process", "Process enumeration completed.");
           

            packageWriter.WritePackage(ZipEntryName, processIdsAsString);
            context.Journal.AddMessage("Process", "completed writing Process output.");


        }
    }
}
