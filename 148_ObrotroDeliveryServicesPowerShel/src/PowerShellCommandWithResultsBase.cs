using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Base class for PowerShell commands with results
    /// </summary>
    public abstract class PowerShellCommandWithResultsBase : PowerShellCommandBase, IPowerShellCommand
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
                // An empty or null collection, or one whose first element is null, skips
                // ExtractResults entirely, so implementations never see those cases and any result
                // fields keep their prior values.
                return;
            }

            // The whole collection is passed, including any null elements after the first one.
            ExtractResults(results);
        }

        /// <summary>
        /// Extract the result into the command progress object
        /// </summary>
        /// <param name="result">Result returned from PowerShell command execution</param>
        protected abstract void ExtractResults(Collection<PSObject> result);
    }
}
