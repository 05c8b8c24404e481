using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;

using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    /// <summary>
    /// Class ConfigureKerberosDelegationCommand.
    /// Implements the <see cref="Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.PowerShellCommandBase" />
    /// Implements the <see cref="Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.IPowerShellCommand" />
    /// </summary>
    /// <seealso cref="Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.PowerShellCommandBase" />
    /// <seealso cref="Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.IPowerShellCommand" />
    [Localizable(false)]
    public class ConfigureKerberosDelegationCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>Initializes a new instance of the <see cref="ConfigureKerberosDelegationCommand" /> class.</summary>
        /// <param name="storeSiteId">The store site identifier.</param>
        /// <param name="storeVirtualPath">The store virtual path.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        public ConfigureKerberosDelegationCommand(long storeSiteId, string storeVirtualPath, bool isEnabled)
        {
            // The three parameter names must match the parameter names declared by the
            // Set-DSKerberosDelegation script, since they are bound by name when the command runs.
            Parameters.Add("StoreSiteId", (object)storeSiteId);
            Parameters.Add("StoreVirtualPath", (object)storeVirtualPath);
            Parameters.Add("IsEnabled", (object)isEnabled);
        }

        /// <summary>Gets the command text.</summary>
        /// <value>The command text.</value>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public string CommandText
        {
            get
            {
                // The script name is returned as a constant, so every instance invokes the same
                // command and only the parameters differ.
                return "Set-DSKerberosDelegation";
            }
        }

        /// <summary>Sets the result.</summary>
        /// <param name="results">The results.</param>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
