using System;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Framework.Diagnostics
{
    /// <summary>
    /// Traces a cmdlet's run into a log file of its own under the log path, named after the
    /// target or else the cmdlet's class, until disposed.
    /// </summary>
    public class CmdletTracer : IDisposable
    {
        private readonly IDisposable trace;

        public CmdletTracer(string logPath, PSCmdlet cmdlet, string target = null)
        {
            string name = target ?? cmdlet.GetType().Name;
            trace = FrameworkTraceHelper.StartFileTrace(logPath, name, name);
        }

        public void Dispose()
        {
            trace.Dispose();
        }
    }
}
