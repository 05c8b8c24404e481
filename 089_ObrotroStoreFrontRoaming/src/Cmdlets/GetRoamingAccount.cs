/*
 * Lists roaming accounts from the roaming service, keeps those whose annotated service records
 * refer to the given Store service, and writes each one to the pipeline. Since StoreService takes
 * pipeline input, ProcessRecord runs once per piped store and emits that store's accounts.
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
    [Cmdlet(VerbsCommon.Get, "STF" + GetRoamingAccount.Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(Accounts))]
    [CmdletDescription("Get the Roaming account", "Get the Roaming account details for one or all Stores.")]
    [CmdletExample(
        ExampleName = "Get Roaming account for a specific Store",
        ExampleCommand = @"$store = Get-STFStoreService
Get-STFRoamingAccount -StoreService $store",
        ExampleRemarks = "Get the Roaming account for the only configured Store service.")]
    public class GetRoamingAccount : RoamingCmdletBase
    {
        public const string Noun = "RoamingAccount";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, 
            HelpMessage = "Store service to get the account record for")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // An account matches when any of its annotated service records has a ServiceRef
                // equal to the store's, ignoring case; with a null StoreService every account
                // passes. Where is deferred, so the test runs only as ForEach walks the sequence.
                var accountRecords = RoamingService.Roaming.Accounts.Where(acc => 
                    StoreService == null ||
                    acc.AnnotatedServiceRecords.Any(ann => ann.ServiceRef.Equals(StoreService.ServiceRef, StringComparison.OrdinalIgnoreCase)));
                accountRecords.ForEach(WriteObject);
            }
            catch (Exception ex)
            {
                LogException(ex, 3, 2859, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
