/*
 * Writes the path string of each configured roaming beacon to the pipeline, reading either the
 * external or the internal list from RoamingService.Roaming.Beacons. Internal and External sit in
 * separate parameter sets, and each is mandatory in its own set. A successfully bound call
 * therefore carries one of them, and only one loop runs. Nothing is changed or saved, and an empty
 * list produces no output.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// Commands for getting RimRule strings
    /// </summary>
    [CmdletDescription("Get roaming beacons", "Get the roaming beacons configured for the deployment.")]
    [CmdletExample(ExampleName = "Get internal beacon",
        ExampleCommand = "Get-STFRoamingBeacon -Internal",
        ExampleRemarks = "Gets the internal beacon")]
    [CmdletExample(ExampleName = "Get external beacons",
        ExampleCommand = "Get-STFRoamingBeacon -External",
        ExampleRemarks = "Gets the external beacons")]
    [CmdletRelatedCmdlets(typeof(SetRoamingBeacon), typeof(ClearRoamingBeacon))]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, ConfirmImpact = ConfirmImpact.None, SupportsShouldProcess = false)]
    [OutputType(typeof(string))]
    public class GetRoamingBeacon : RoamingCmdletBase
    {
        public const string Noun = "RoamingBeacon";

        /// <summary>
        /// Specify whether this is an internal address
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = "InternalParamSert", HelpMessage = "Show internal beacon")]
        public SwitchParameter Internal { get; set; }

        /// <summary>
        /// Specify whether this is an external address, default to external
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = "ExternalParamSet", HelpMessage = "Show external beacons")]
        public SwitchParameter External { get; set; }



        protected override void ProcessRecord()
        {
            try
            {
                // With -External, each external beacon's Path is written in list order as a
                // separate string.
                if (External)
                {
                    foreach (var beacon in RoamingService.Roaming.Beacons.External)
                    {
                        WriteObject(beacon.Path);
                    }
                }
                // This is checked independently of External, but the parameter sets keep both from
                // being true in the same call.
                if (Internal)
                {
                    foreach (var beacon in RoamingService.Roaming.Beacons.Internal)
                    {
                        WriteObject(beacon.Path);
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.GatewayError, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(new Exception(string.Format("An error occurred getting the beacons. {0}", ex)), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
