/*
 * Lists the service records from the roaming service that match the given Store service and writes
 * each one to the pipeline, once for each store received. Failures are logged and then become
 * non-terminating errors.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    [Cmdlet(VerbsCommon.Get, "STF" + GetRoamingServiceRecord.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [OutputType(typeof(ServiceRecords))]
    [CmdletDescription("Get the Service Record", "Get the Service record for a specific or all Stores.")]
    [CmdletExample(
        ExampleName = "Get Service record for a specific Store",
        ExampleCommand = @"$store = Get-STFStoreService
Get-STFRoamingServiceRecord -StoreService $store",
        ExampleRemarks = "Get the service record used for accessing the specified Store service")]
    public class GetRoamingServiceRecord : RoamingCmdletBase
    {
        public const string Noun = "RoamingServiceRecord";

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, 
            HelpMessage = "Store service to get the account record for")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // A record matches when its ServiceRef contains the store's ServiceRef, a Contains
                // test rather than the case-insensitive equality used for accounts; a null
                // StoreService lets every record through. ToList evaluates every record before any
                // is written, so an exception in the test writes nothing for that store.
                var recordsToExport = RoamingService.Roaming.ServiceRecords.Where(rec => 
                    StoreService == null ||
                    rec.ServiceRef.Contains(StoreService.ServiceRef)).ToList();
                recordsToExport.ForEach(WriteObject);
            }
            catch (Exception ex)
            {
                LogException(ex, 3, 2859, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
