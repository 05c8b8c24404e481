using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Interface for processing PowerShell commands and parsing results from PowerShell engine
    /// </summary>
    [Localizable(false)]
    public interface IPowerShellCommand
    {
        /// <summary>
        /// Text used to invoke the PS command
        /// </summary>
        string CommandText { get; }

        /// <summary>
        /// List of parameters, single command invocation
        /// </summary>        
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Parameters")]
        Dictionary<string, object> Parameters { get; }

        /// <summary>
        /// Text that can be used to invoke command along with parameters
        /// </summary>
        string ParametersText { get; }

        /// <summary>
        /// Invoked after workflow execution to process results
        /// </summary>
        /// <param name="results">List of PS objects returned as results of command execution</param>
        void SetResult(Collection<PSObject> results);
    }
}
