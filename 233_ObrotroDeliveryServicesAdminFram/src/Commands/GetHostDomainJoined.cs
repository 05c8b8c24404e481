/*
 * Runs Get-DSHostDomainJoined and reads the "DomainJoined" member of the first result into
 * HostDomainJoined. With no output, the property stays false.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    class GetHostDomainJoined : PowerShellCommandBase, IPowerShellCommand
    {
        public bool HostDomainJoined { get; private set; }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Get-DSHostDomainJoined"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // The member read is "DomainJoined", not the property's own name.
            HostDomainJoined = PowerShellObjectUtils.GetBoolMemberValue(results[0], "DomainJoined");
        }
        #endregion
    }
}
