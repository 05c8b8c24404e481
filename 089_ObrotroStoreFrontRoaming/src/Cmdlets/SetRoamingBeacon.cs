/*
 * Updates the internal and external roaming beacons, or refreshes the Store service records
 * without changing the beacons. ProcessRecord builds a confirmation message from the parameter set
 * in use and loads every Store service for the roaming service's site. It then either refreshes
 * and saves each store, or calls RoamingManagement.SetBeacons and saves the roaming service
 * followed by all stores. Internal is the default set, and the Either set lets both beacons be
 * given together.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager.Factory;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// SetRoamingBeaconCmdlet Cmdlet
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "STFRoamingBeacon", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium, DefaultParameterSetName = ParamSetInternal)]
    [CmdletDescription("Set the internal and external beacons",
                        "Configure the internal and external roaming beacons.")]
    [CmdletExample(ExampleName = "Set the internal beacon",
                    ExampleCommand = "Set-STFRoamingBeacon -Internal http://myinternalbeacon.com",
                    ExampleRemarks = "Set the internal beacon to http://myinternalbeacon.com.")]
    [CmdletExample(ExampleName = "Set the external beacons",
                    ExampleCommand = "Set-STFRoamingBeacon -External http://external1.com,http://external2.com",
                    ExampleRemarks = "Set the external beacons to http://external1.com and http://external2.com.")]
    public class SetRoamingBeacon : RoamingCmdletBase
    {
        /// <summary>
        /// Cmdlet noun
        /// </summary>
        public const string Noun = "RoamingBeacon";

        /// <summary>
        /// Parameter set names. Internal and External also serve as parameter names in the
        /// ParameterIsPresent checks below.
        /// </summary>
        private const string ParamSetInternal = "Internal";
        private const string ParamSetExternal = "External";
        private const string ParamSetEither = "Either";
        private const string ParamSetRefresh = "RefreshServiceRecord";

        /// <summary>
        /// The address for internal beacon
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ParamSetInternal, HelpMessage = "Internal beacon address.")]
        [Parameter(ParameterSetName = ParamSetEither, HelpMessage = "Internal beacon address.")]
        [ValidateNotNull]
        public Uri Internal { get; set; }

        /// <summary>
        /// The address for external beacon
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ParamSetExternal, HelpMessage = "External beacons address.")]
        [Parameter(ParameterSetName = ParamSetEither, HelpMessage = "External beacons address.")]
        [ValidateNotNullOrEmpty]
        public Uri[] External { get; set; }

        /// <summary>
        /// Refresh the Store service records with the current settings.
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ParamSetRefresh, HelpMessage = "Refresh the Store service record with any out-of-band changes.")]
        public SwitchParameter RefreshServiceRecordOnly { get; set; }

        #region Helpers

        /// <summary>
        /// Executed on process record
        /// </summary>
        protected override void ProcessRecord()
        {
            // The three beacon sets share one built confirmation message, while the refresh set
            // uses a fixed one.
            if (ParameterSetName.Equals(ParamSetInternal) || ParameterSetName.Equals(ParamSetExternal) || ParameterSetName.Equals(ParamSetEither))
            {
                // Builds the confirmation target: -Internal alone gives "Internal", -External
                // alone gives "External", and both give "Internal and External". An empty array
                // passed to TrimEnd trims trailing white space.
                string updateType = ParameterIsPresent(ParamSetInternal) ? ParamSetInternal : "";
                if (ParameterIsPresent(ParamSetInternal) && ParameterIsPresent(ParamSetExternal))
                    updateType += " and ";
                updateType += External != null ? ParamSetExternal : "";
                if (!ShouldProcess(updateType.TrimEnd(new char[0])))
                    return;
            }
            else
            {
                if (!ShouldProcess("Refresh Store Service Records"))
                    return;
            }

            try
            {
                // Stores are read for the same site as the roaming service and put into a list,
                // because both branches iterate over them and the set branch saves each one
                // afterwards.
                List<StoreService> stores = FrameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(RoamingService.SiteId)).Cast<StoreService>().ToList();

                var roamingManagement = new RoamingManagement(FrameworkManagement);
                // Outside the refresh set this switch is unbound and false, so those sets take the
                // SetBeacons branch.
                if (RefreshServiceRecordOnly.ToBool())
                {
                    foreach (StoreService store in stores)
                    {
                        // Each store is saved right after its own refresh, so an exception partway
                        // through leaves earlier stores saved and later ones unsaved. The roaming
                        // service itself is not saved on this path.
                        roamingManagement.RefreshStoreServiceRecord(store, RoamingService);
                        store.Save();
                    }
                }
                else
                {
                    // Internal or External may be null here when only one of them was given, and
                    // both are passed as they are.
                    roamingManagement.SetBeacons(RoamingService, stores, Internal, External);

                    // The roaming service is saved first, then each store is saved in list order.
                    RoamingService.Save();
                    stores.ForEach(store => store.Save());
                }
            }
            catch (Exception e)
            {
                // Errors are logged and traced, then written as a non-terminating error with the
                // exception's full type name as its id.
                LogException(e, CmdletConstants.GatewayError, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(
                    new Exception(string.Format("An error occurred setting the beacons. {0}", e)),
                    e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion Helpers
    }
}
