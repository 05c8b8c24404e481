/*
 * Writes each trace line to a PowerShell host's user interface; FormattedTraceListener builds the
 * line and then calls WriteLine.
 */
using System.Management.Automation.Host;

namespace Obrotro.SmartChecks.Core
{
    class PSHostTraceListener : FormattedTraceListener
    {
        private readonly PSHostUserInterface mHostUI;
        
        public PSHostTraceListener(PSHostUserInterface hostUI)
        {
            this.mHostUI = hostUI;
        }

        public override void WriteLine(string message)
        {
            // With no host UI the output is dropped.
            if (null != mHostUI)
            {
                mHostUI.WriteLine(message);
            }
        }

        public override void Write(string message)
        {
            if (null != mHostUI)
            {
                mHostUI.Write(message);
            }
        }
    }
}
