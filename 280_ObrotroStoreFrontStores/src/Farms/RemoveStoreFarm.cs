/*
 * Removes one or more farms from a store service's farm list and saves the store once. Farms are
 * chosen either by name against the given store, or as farm objects. With farm objects, the store
 * to edit is taken from each farm's ParentService rather than from the StoreService argument.
 * Confirmation at high impact is asked before any farm is resolved or removed. Any exception is
 * logged, traced and written as a non-terminating error built from the remove-farm resource text.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Stores.Properties;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFrontConfiguration.Model;
using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

namespace Obrotro.StoreFront.Stores.Farms
{
    [CmdletDescription(
       "Remove Farm from a Store",
       "Removes a RalveVan\\XenApp farm from a Store service."
        )]
    [CmdletExample(
        ExampleName = "Remove Farm from Store by name",
        ExampleCommand = @"$storeService = Get-STFStoreService
Remove-STFStoreFarm -FarmName RalveVan75 -StoreService $storeService",
        ExampleRemarks = "Remove the Farm RalveVan75 with the specified name from the Store service."
        )]
    [CmdletExample(
        ExampleName = "Remove a Farm from the Store service",
        ExampleCommand = @"$storeService = Get-STFStoreService
$farm = Get-STFStoreFarm -StoreService $storeService -FarmName RalveVan75
Remove-STFStoreFarm $farm -StoreService $storeService",
        ExampleRemarks = "Remove the Farm RalveVan75 from the Store service."
        )]
    [CmdletRelatedCmdlets(
        typeof(AddStoreFarm),
        typeof(SetStoreFarm)
        )]
    [Cmdlet(VerbsCommon.Remove, "STFStoreFarm", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveStoreFarm : SDKCmdletBase
    {
        /// <summary>
        /// These are parameter set names; ProcessRecord branches on ParameterSetName to decide how
        /// the Farm array gets filled.
        /// </summary>
        private const string InputObjectSet = "InputObject";
        private const string FarmNameSet = "FarmName";
        private const string Noun = "StoreFarm";

        /// <summary>
        /// Specifies the Farm object.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, ParameterSetName = InputObjectSet, HelpMessage = "Farm object to remove")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public Farm[] Farm { get; set; }

        /// <summary>
        /// Specifies the name of the Farm.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = FarmNameSet, HelpMessage = "Name of farm to remove from the Store service")]
        [ValidateNotNullOrEmpty]
        public string[] FarmName { get; set; }

        /// <summary>
        /// A Store service
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service from which to remove the named farm")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        protected override void ProcessRecord()
        {
            ErrorCategory errorCategory = ErrorCategory.NotSpecified;

            try
            {
                // The confirmation target is the comma-joined names when names were given,
                // otherwise the farm objects joined the same way.
                if (!ShouldProcess(FarmName != null ? FarmName.ToArrayString(",") : Farm.ToArrayString(",")))
                {
                    return;
                }

                if (ParameterSetName.Equals(FarmNameSet))
                {
                    // This selects every farm whose name appears in FarmName, ignoring case, so
                    // -FarmName ralvevan75 matches a farm named RalveVan75. Names with no match
                    // are skipped without an error. If none match, Farm becomes an empty array and
                    // the store is still saved.
                    Farm = StoreService.FarmsConfiguration.Farms.Where(frm => FarmName.Contains(frm.FarmName, StringComparer.OrdinalIgnoreCase)).ToArray();

                }
                else if (ParameterSetName.Equals(InputObjectSet))
                {
                    foreach (var currentItem in Farm)
                    {
                        // StoreService is overwritten for each farm, so after the loop it holds
                        // the ParentService of the last farm. A farm with no parent stops the
                        // whole call with a warning before any farm is removed.
                        StoreService = currentItem.ParentService;
                        if (StoreService == null)
                        {
                            WriteWarning(Resources.RemoveStoreFarmOrphanedFarmWarning);
                            return;
                        }
                    }
                }

                // Each farm is removed from the Farms collection of the store chosen above, and
                // then a single Save persists all the removals together.
                Farm.ForEach(frm => StoreService.FarmsConfiguration.Farms.Remove(frm));
                StoreService.Save();
            }
            catch (Exception ex)
            {
                LogException(ex, 4, 2854, false);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(new Exception(string.Format(Resources.RemoveFarmError, ex)), ex.GetType().FullName, errorCategory, null));
            }
        }
    }
}
