/*
 * A cmdlet that starts a named IIS application pool through a factory-created manager. It traces
 * the attempt and the outcome inside a tracer scope tied to the pool name.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    [Cmdlet(VerbsLifecycle.Start, "DSApplicationPool")]
    public class StartDSApplicationPool : DSCmdletBase
    {
        /// <summary>
        /// Name of application pool to start
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Start application pool
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer(Name))
            {
                try
                {
                    Trace.WriteLine(string.Format("Attempting to start the Application Pool: {0}", Name));
                    var iisManager = IisManagerFactory.Create();
                    iisManager.StartApplicationPool(Name);
                    // This line runs only when StartApplicationPool returns without throwing; a
                    // throw skips it and goes to the catch.
                    Trace.WriteLine(string.Format(" Application Pool: {0} was started", Name));   
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("The following error occurred: {0}", e));
                    // The full exception text is traced before it becomes a non-terminating error,
                    // so the pipeline goes on with later records.
                    WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
