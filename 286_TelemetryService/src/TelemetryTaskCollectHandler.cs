/*
 * Loads telemetry plugins through MEF and runs them. The constructor finds exactly one
 * Telemetry.dll anywhere under the executable's folder, then composes an interrupt sender,
 * interruptables and runnables from that file and from this assembly. Start subscribes to the
 * sender's Interrupted event and starts every runnable in parallel. Each interrupt is passed to
 * all interruptables, and Stop stops all runnables.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Telemetry;

namespace TelemetryService
{
    public class TelemetryTaskCollectHandler
    {
        /// <summary>
        /// A single Import needs exactly one matching export; otherwise SatisfyImportsOnce throws a
        /// CompositionException.
        /// </summary>
        [Import(typeof(IInterruptSender))]
        private IInterruptSender _interruptSender;

        [ImportMany(typeof(IInterruptable))]
        private IInterruptable[] _interruptables;

        [ImportMany(typeof(IRunnable))]
        private IRunnable[] _runnables;

        public TelemetryTaskCollectHandler()
        {
            string pluginName = "Telemetry.dll";

            var assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var telemetryPaths = Directory.GetFiles(assemblyFolder, pluginName, SearchOption.AllDirectories);
            // Zero copies or several copies end the process with exit code 0 after the reason is
            // traced.
            if (telemetryPaths.Count() != 1)
            {
                string errorReason = telemetryPaths.Any() ? "Found more than 1 Telelemtry library!" : "Can't find Telelemtry library!";
                Console.WriteLine(errorReason);
                System.Diagnostics.Trace.TraceError(errorReason);
                System.Environment.Exit(0);
            }

            var pluginDirectory = System.IO.Path.GetDirectoryName(telemetryPaths[0]);

            // Only files named Telemetry.dll in that one directory are scanned, together with the
            // exports in this service's own assembly.
            var catalog = new AggregateCatalog(new DirectoryCatalog(pluginDirectory, pluginName),
                                                             new AssemblyCatalog(typeof(Program).Assembly));
            var container = new CompositionContainer(catalog);
            try
            {
                // A composition failure is logged, and the constructor returns normally with the
                // imports left unset.
                container.SatisfyImportsOnce(this);
            }
            catch (CompositionException compositionException)
            {
                ServiceTracing.WriteEventLog(compositionException.ToString(),
                        System.Diagnostics.EventLogEntryType.Error, ServiceTracing.MessageIds.CompositionException);
                Console.WriteLine(compositionException.ToString());
                System.Diagnostics.Trace.TraceError(compositionException.ToString());
            }
        }

        private void SendInterrupt(object sender, EventArgs args)
        {
            // Returns only after every Interrupt call has returned.
            Parallel.ForEach(_interruptables, (r) => r.Interrupt());
        }

        public void Start()
        {
            if (_interruptSender != null)
            {
                // Each Start call adds another subscription, so calling it twice passes every
                // interrupt on twice.
                _interruptSender.Interrupted += SendInterrupt;
            }

            // Parallel.ForEach returns only after every runnable's Start has returned.
            Parallel.ForEach(_runnables, (r) => r.Start());
        }

        public void Stop()
        {
            Parallel.ForEach(_runnables, (r) => r.Stop());
        }
    }
}
