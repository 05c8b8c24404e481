/*
 * Runs Test-STFSecureTicketAuthority against a NetScaler configuration document, passed as
 * StaConfigurationObject. It then collects one StaValidationStatus per returned object into
 * StaValidationStatuses. The list is built only when results are reported; otherwise the property
 * stays null, so callers must handle null as well as an empty list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    internal class TestSecureTicketAuthoritiesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public List<StaValidationStatus> StaValidationStatuses { get; private set; }

        public TestSecureTicketAuthoritiesCommand(NetScalerConfigurationDocument document)
        {
            Parameters.Add("StaConfigurationObject", document);
        }

        public string CommandText
        {
            get { return "Test-STFSecureTicketAuthority"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }
            StaValidationStatuses = new List<StaValidationStatus>();
            foreach (PSObject psObject in results)
            {
                // The as cast yields null instead of throwing for an object of another type, so
                // the list can hold null entries.
                StaValidationStatuses.Add(psObject.BaseObject as StaValidationStatus);
            }
        }
    }
}
