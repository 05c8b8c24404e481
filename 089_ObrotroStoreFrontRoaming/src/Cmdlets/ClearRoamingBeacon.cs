/*
 * Clears the custom internal beacons, the external beacons or both from the roaming service, then
 * saves the roaming service and every store service in the same IIS site. The two switches select
 * a RoamingManagement.BeaconType. ClearBeacons receives the roaming service, that type and the
 * store list together, so the change can reach all of them. The roaming service is saved before
 * the stores. ConfirmImpact High means the default confirmation preference prompts before anything
 * is cleared.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// Commands for clearing rule set
    /// </summary>
    [CmdletDescription("Clear internal or external roaming beacons", "Clear the custom internal or external beacons configured for roaming.")]
    [CmdletExample(ExampleName = "Clear internal beacon",
        ExampleCommand = "Clear-STFRoamingBeacon -Internal",
        ExampleRemarks = "Clear the internal custom roaming beacon.")]
    [CmdletExample(ExampleName = "Clear external beacons",
        ExampleCommand = "Clear-STFRoamingBeacon -External",
        ExampleRemarks = "Clear all external custom beacons resetting them to the default.")]
    [Cmdlet(VerbsCommon.Clear, "STF" + Noun, ConfirmImpact = ConfirmImpact.High, SupportsShouldProcess = true)]
    public class ClearRoamingBeacon : SDKCmdletBase
    {
        public const string Noun = "RoamingBeacon";

        /// <summary>
        /// Set the Roaming service to Add, Remove or Clear beacons in
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The Roaming service")]
        [ValidateNotNullOrEmpty]
        public RoamingService RoamingService { get; set; }

        /// <summary>
        /// Specify whether this is an internal address
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Clear internal beacons")]
        public SwitchParameter Internal { get; set; }

        /// <summary>
        /// Specify whether this is an external address, default to external
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Clear external beacons")]
        public SwitchParameter External { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // This builds the confirmation target text. -Internal alone gives "Internal",
                // -External alone gives "External", both give "Internal and External", and neither
                // gives an empty string.
                var actionText = Internal ? "Internal" : "";
                if (Internal && External)
                {
                    actionText += " and ";
                }
                actionText += (External ? "External" : "");
                

                if (!ShouldProcess(actionText.TrimEnd()))
                {
                    return;
                }

                // Neither switch, or both switches, leaves the combined type, so a bare
                // Clear-STFRoamingBeacon clears internal and external beacons alike.
                var type =  RoamingManagement.BeaconType.InternalAndExternal;
                if (Internal && !External)
                {
                    type = RoamingManagement.BeaconType.Internal;
                }
                if (External && !Internal)
                {
                    type = RoamingManagement.BeaconType.External;
                }
                // Store features are looked up in the roaming service's own site. Cast throws if
                // any returned feature is not a StoreService, which lands in the catch before
                // anything is cleared.
                var stores = FrameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(RoamingService.SiteId)).Cast<StoreService>().ToList();
                new RoamingManagement(FrameworkManagement).ClearBeacons(RoamingService, type, stores);
                RoamingService.Save();
                // Every store in the list is saved, whatever ClearBeacons did to it.
                stores.ForEach(store => store.Save());
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.GatewayError, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                // The full exception text is embedded in a fixed message, with the exception's
                // type name as the error id.
                WriteError(new ErrorRecord(new Exception(string.Format("An error occurred clearing the beacons. {0}", ex)), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
