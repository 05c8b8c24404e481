/*
 * Removes one gateway from the roaming service configuration, identified either by name or by a
 * gateway object from the pipeline. ProcessRecord finds the live gateway entry in
 * RoamingService.Roaming.Gateways, passes it with the service to
 * RoamingManagement.RemoveRoamingGateway, and then saves the service. Any failure is logged,
 * traced and written as a non-terminating error, so later pipeline input is still processed.
 */
using System;
using System.Management.Automation;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Roaming.Properties;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// RemoveRoamingGateway Cmdlet for removing gateways from the global list and from stores
    /// </summary>
    [Cmdlet("Remove", "STFRoamingGateway", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [CmdletDescription("Remove a Gateway used for remote access and authentication", "Remove a Gateway from the global list of Gateways and from any Stores that are configured to use it for remote access or authentication.", Notes="Any existing Store Service objects may be invalidated by this operation and should not be used after calling this Cmdlet.")]
    [CmdletRelatedCmdlets(typeof(AddRoamingGateway), typeof(GetRoamingGateway), typeof(SetRoamingGateway))]
    [CmdletExample(ExampleName = "Remove Gateway by name",
                                ExampleCommand = "Remove-STFRoamingGateway -Gateway \"Netscaler10x\"",
                                ExampleRemarks = "Removes the Gateway with the matching name.")]
    [CmdletExample(ExampleName = "Remove Gateway",
                    ExampleCommand = "$gateway = Get-STFRoamingGateway -Name \"Netscaler10x\"\r\n          Remove - STFRoamingGateway - Gateway $gateway",
                    ExampleRemarks = "Gets the Gateway named \"Netscaler10x\" from the global list and removes it.")]
    public class RemoveRoamingGateway : RoamingCmdletBase
    {
        /// <summary>
        /// This cmdlet's noun
        /// </summary>
        public const string Noun = "RoamingGateway";

        /// <summary>
        /// Parameter set names; ProcessRecord compares ParameterSetName against NameSet to choose
        /// how the gateway is looked up.
        /// </summary>
        private const string InputObjectSet = "InputObject";
        private const string NameSet = "GatewayName";

        /// <summary>
        /// The Gateway object to be removed. You may specify a valid gateway object.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = InputObjectSet, HelpMessage = "Remove the Gateway supplied from the global list")]
        [ValidateNotNull]
        public RoamingGateway Gateway { get; set; }

        /// <summary>
        /// The Gateway Name. This should be obtained from Get-STFRoamingGateway, for example:
        /// gw = (Get-STFRoamingGateway -Name "Netscaler10x")[0].Name
        /// Remove-STFRoamingGateway -Gateway $gw
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = NameSet, HelpMessage = "Remove the Gateway named from the global list")]
        [ValidateNotNullOrEmpty]
        public String Name { get; set; }

        /// <summary>
        /// Executed on process record
        /// </summary>
        protected override void ProcessRecord()
        {
            // Stays NotSpecified unless the name lookup fails, so the error record written in the
            // catch block carries ObjectNotFound only for a missing name.
            var category = ErrorCategory.NotSpecified;

            try
            {
                // With -WhatIf or a declined confirmation, nothing is looked up, removed or saved.
                if (!ShouldProcess(Name))
                    return;

                RoamingGateway gw;
                if (ParameterSetName.Equals(NameSet))
                {
                    // The name match ignores case and takes the first matching gateway, so
                    // "netscaler10x" finds "Netscaler10x".
                    gw = RoamingService.Roaming.Gateways.FirstOrDefault(gateway => gateway.Name.Equals(Name, StringComparison.OrdinalIgnoreCase));
                    if (gw == null)
                    {
                        // Set before throwing so that the catch block reports this failure as
                        // ObjectNotFound.
                        category = ErrorCategory.ObjectNotFound;
                        throw new Exception(string.Format(Resources.GatewayNotFoundError, Name));
                    }

                }
                else
                {
                    // A supplied object is matched by Id, ignoring case, so a gateway obtained
                    // earlier maps to the entry in the service's current list rather than being
                    // used itself.
                    gw = RoamingService.Roaming.Gateways.FirstOrDefault(gateway => gateway.Id.Equals(Gateway.Id, StringComparison.OrdinalIgnoreCase));
                }

                var roamingManagement = new RoamingManagement(FrameworkManagement);

                // Save below is reached only if the removal returns without throwing.
                roamingManagement.RemoveRoamingGateway(gw, RoamingService);

                RoamingService.Save();
            }
            catch (Exception e)
            {
                // Logs under the gateway error code and the StoreFront category and writes a trace
                // line. The exception text is then wrapped in the resource message, and the
                // original exception's full type name becomes the error id.
                LogException(e, CmdletConstants.GatewayError, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(
                    new Exception(string.Format(Resources.RemoveGatewayError, e)),
                    e.GetType().FullName, category, null));
            }
        }
    }
}
