/*
 * Returns gateways from the roaming service's global list. With -Name it writes the first gateway
 * whose friendly name matches; without -Name it writes every gateway. The name match ignores case,
 * and a missing match writes nothing and raises no error. Lookup failures are logged and written
 * as a non-terminating error carrying the original exception.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// Retrieves Gateway objects by variety of parameters
    /// </summary>
    [CmdletDescription("Get a Gateway from the global list", "Get a Gateway from the global list to add to a Store to support remote access and authentication or to edit.")]
    [CmdletExample(ExampleName = "Get Gateway",
        ExampleCommand = "Get-STFRoamingGateway -Name \"Netscaler10x\"",
        ExampleRemarks = "Get the Gateway with friendly name \"Netscaler10x\"")]
    [CmdletRelatedCmdlets(typeof(AddRoamingGateway), typeof(RemoveRoamingGateway), typeof(SetRoamingGateway))]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, ConfirmImpact = ConfirmImpact.Medium, SupportsShouldProcess = true)]
    [OutputType(typeof(RoamingGateway))]
    public class GetRoamingGateway : RoamingCmdletBase
    {
        public const string Noun = "RoamingGateway";

        /// <summary>
        /// Gateway friendly name
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = true, HelpMessage = "Gateway friendly name")]
        [ValidateNotNull]
        public string Name { get; set; }

        /// <summary>
        /// Write the results to the pipeline
        /// </summary>
        protected override void ProcessRecord()
        {
            // The category is never reassigned, so every error this cmdlet reports is
            // NotSpecified.
            var ec = ErrorCategory.NotSpecified;
            try
            {
                if (!ShouldProcess(Name))
                {
                    return;
                }

                if(ParameterIsPresent("Name"))
                {
                    // The comparison is ordinal and case-insensitive, so -Name netscaler10x finds
                    // a gateway named "Netscaler10x". If two gateways share a name, only the first
                    // in list order is returned.
                    var result = RoamingService.Roaming.Gateways.FirstOrDefault(gw => gw.Name.Equals(Name, StringComparison.OrdinalIgnoreCase));
                    if (result != null)
                    {
                        WriteObject(result);
                    }
                }
                else
                {
                    // Each gateway is written as its own pipeline object, in list order; an empty
                    // list writes nothing.
                    RoamingService.Roaming.Gateways.ForEach(WriteObject);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.GatewayError, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ec, null));
            }
        }
    }
}
