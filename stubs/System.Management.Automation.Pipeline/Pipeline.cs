// Stand-in for Windows PowerShell 5.1's Runspace.CreatePipeline and Pipeline (System.Management.Automation),
// absent from PowerShell Standard: only the members the parts call, run by the engine's PowerShell class.
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Management.Automation.Runspaces
{
    public static class RunspacePipelines
    {
        /// <summary>An empty pipeline on the runspace; commands are added through Commands.</summary>
        public static Pipeline CreatePipeline(this Runspace runspace)
        {
            return new Pipeline(runspace, null);
        }

        /// <summary>A pipeline that runs the given text as a script on the runspace.</summary>
        public static Pipeline CreatePipeline(this Runspace runspace, string command)
        {
            return new Pipeline(runspace, command);
        }
    }

    public sealed class Pipeline : IDisposable
    {
        private readonly PowerShell powerShell = PowerShell.Create();

        internal Pipeline(Runspace runspace, string command)
        {
            powerShell.Runspace = runspace;
            if (command != null)
            {
                powerShell.AddScript(command);
            }

            Error = new PipelineErrorReader(powerShell.Streams.Error);
        }

        public CommandCollection Commands
        {
            get { return powerShell.Commands.Commands; }
        }

        /// <summary>The non-terminating errors of the run; terminating ones are thrown by Invoke.</summary>
        public PipelineErrorReader Error { get; private set; }

        public Collection<PSObject> Invoke()
        {
            return powerShell.Invoke();
        }

        public void Dispose()
        {
            powerShell.Dispose();
        }
    }

    /// <summary>Reads the error records a pipeline wrote, oldest first.</summary>
    public sealed class PipelineErrorReader
    {
        private readonly PSDataCollection<ErrorRecord> errors;

        internal PipelineErrorReader(PSDataCollection<ErrorRecord> errors)
        {
            this.errors = errors;
        }

        public int Count
        {
            get { return errors.Count; }
        }

        public object Peek()
        {
            return errors.Count > 0 ? errors[0] : null;
        }

        public Collection<object> ReadToEnd()
        {
            var all = new Collection<object>(errors.Cast<object>().ToList());
            errors.Clear();
            return all;
        }
    }
}
