/*
 * Provides the Enable-Tracing PowerShell cmdlet, which routes trace output to the host console by
 * adding a host listener, tagged with thread id, to the global listener set.
 */
using System.Management.Automation;

namespace Obrotro.SmartChecks.Core
{
    [CmdletAttribute("Enable", "Tracing")]
    public class EnableTracingCommand : PSCmdlet
    {
        private static readonly object mLock = new object();
        private static bool mIsEnabled = false;
        protected override void ProcessRecord()
        {
            lock (mLock)
            {
                // The static flag, checked under the lock, adds the listener at most once per
                // process; a host without a UI adds nothing, so a later call can still try.
                if (!mIsEnabled && Host.UI != null)
                {
                    GlobalTraceListeners.Instance.AddListener(new PSHostTraceListener(Host.UI)
                    {
                        TraceOutputOptions =
                          System.Diagnostics.TraceOptions.ThreadId
                    });

                    mIsEnabled = true;
                }
            }
        }
    }
}
