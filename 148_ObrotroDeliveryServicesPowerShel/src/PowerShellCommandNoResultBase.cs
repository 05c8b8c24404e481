using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Base class for PowerShell commands that do not return a result
    /// </summary>
    public class PowerShellCommandNoResultBase : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerShellCommandNoResultBase"/> class.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        /// <param name="parameters">The parameters.</param>
        public PowerShellCommandNoResultBase(string commandText, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            // Parameters must not be null here, since the loop enumerates it directly.
            CommandText = commandText;
            // Parameters are copied one by one into the shared dictionary, so a duplicate key, or
            // a key that is already present, throws ArgumentException from Dictionary.Add.
            foreach (var parameter in parameters)
            {
                // Values are stored as given, without formatting, and ParametersText formats them
                // only when it is read.
                Parameters.Add(parameter.Key, parameter.Value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerShellCommandNoResultBase"/> class.
        /// </summary>
        protected PowerShellCommandNoResultBase()
        {
        }

        /// <summary>
        /// Gets the command text.
        /// </summary>
        /// <value>The command text.</value>
        public string CommandText { get; protected set; }

        /// <summary>
        /// Sets the result.
        /// </summary>
        /// <param name="results">The results.</param>
        public void SetResult(Collection<PSObject> results)
        {
            // A no-op because no results are expected
        }
    }
}
