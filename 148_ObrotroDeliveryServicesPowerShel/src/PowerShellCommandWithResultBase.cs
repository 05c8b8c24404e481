using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Base class for PowerShell commands with single result
    /// </summary>
    public abstract class PowerShellCommandWithResultBase : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Returns the text that invokes the command
        /// </summary>
        public string CommandText { get; protected set; }

        /// <summary>
        /// Checks if result is available in PSObject and calls the processor
        /// </summary>
        /// <param name="results">Results of command execution</param>
        public void SetResult(Collection<PSObject> results)
        {
            // Verify that result is available
            if (!PowerShellObjectUtils.HasResult(results))
            {
                // Returns without calling ExtractResult when there is no usable first element, so
                // derived state stays unset in that case.
                return;
            }

            // Extract only first result
            ExtractResult(results[0]);
        }

        /// <summary>
        /// Extract the result into the command progress object
        /// </summary>
        /// <param name="result">Result returned from PowerShell command execution</param>
        protected abstract void ExtractResult(PSObject result);
    }
}
