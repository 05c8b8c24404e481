using System.Collections;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Obrotro.StoreFront.ConfigurationManager.PowerShell
{
    /// <summary>
    /// Defines members to accessed by a Power Shell Service host.
    /// </summary>
    public interface IPowerShellProvider
    {
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="modules">The modules.</param>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="snapIns">The power shell snapIns.</param>
        /// <returns>
        /// The results of the command run.
        /// </returns>
        object ExecuteCommand(string[] modules, string command, IDictionary parameters = null, string[] snapIns = null);
    }
}
