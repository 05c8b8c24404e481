/*
 * Imports a NetScaler configuration document through a PowerShell cmdlet and captures the
 * validation report it returns. The constructor chooses the parameters from its flags. SetResult
 * later fills ValidationDocument from the output collection; until then, or when there is no
 * result, the property stays null.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

    [System.ComponentModel.Localizable(false)]
    internal class ImportNetScalerConfigurationCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public DocumentValidation ValidationDocument { get; private set; }

        public ImportNetScalerConfigurationCommand(NetScalerConfigurationDocument document, bool ignoreStaErrors, bool whatif, RoamingGateway gatewayToOverwrite, bool createNew, string callbackUrl = null) : base()
        {
            this.ValidationDocument = null;
            this.Parameters.Add("Configuration", document);
            // A gateway is targeted for overwrite only when createNew is false, so createNew wins
            // if both are supplied.
            if (gatewayToOverwrite != null && createNew == false)
            {
                this.Parameters.Add("RoamingGatewaysToOverwrite", gatewayToOverwrite);
            }
            if (!string.IsNullOrEmpty(callbackUrl))
            {
                this.Parameters.Add("CallbackUrl", callbackUrl);
            }
            if (createNew == true)
            {
                // CreateNew and WhatIf carry no value; only the parameter name is added.
                this.Parameters.Add("CreateNew", null);
            }
            if (whatif)
            {
                this.Parameters.Add("WhatIf", null);
            }
            else
            {
                // Without WhatIf, Confirm is set to false so the import runs without a
                // confirmation prompt.
                this.Parameters.Add("Confirm", false);
            }

        }

        public string CommandText
        {
            get
            {
                return @"Import-STFNetScalerConfiguration";
            }
        }

        public void SetResult (Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            // Takes the first output whose base object is a DocumentValidation. First throws
            // InvalidOperationException if none of the outputs is one.
            this.ValidationDocument =
                results.Select(result => result.BaseObject as DocumentValidation).Where(result => result != null).First();
        }
    }
}
