/*
 * Imports user subscriptions from a file into one Store, adding to or updating what it already
 * holds rather than clearing it first. ProcessRecord checks ShouldProcess, prepares a progress
 * record, reads the entries through the inherited ReadSubscriptionsFromFile and passes them, with
 * the chunk size, to SubscriptionsController. The controller resolves the Store and sends the
 * entries to the subscriptions service in batches. Any exception becomes a non-terminating error,
 * so the pipeline goes on with its next input.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.SubscriptionsStore.Properties;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    /// <remarks>
    /// Exposes csv subscription import for user subscriptions
    /// </remarks>
    [CmdletDescription("Import subscriptions from a given Store",
        "Import user subscriptions to a Store from a csv formatted text file.",
        Notes = "The cmdlet appends the entries to the existing data.")]
    [CmdletExample(
        ExampleName = "Import subscriptions",
        ExampleCommand = "$store = Get-STFStoreService\r\n" +
        "Import-STFStoreSubscriptions -StoreService $store -FilePath \"$env:userprofile\\desktop\\Export.txt\"",
        ExampleRemarks = "Import subscriptions into the only configured Store.")]
    [CmdletRelatedCmdlets(typeof(ExportStoreSubscriptions),
        typeof(RestoreStoreSubscriptions))]
    [Cmdlet(VerbsData.Import, "STFStoreSubscriptions", SupportsShouldProcess = true,
        ConfirmImpact = ConfirmImpact.Medium, DefaultParameterSetName = "StoreObjectSet")]
    public class ImportStoreSubscriptions : SubscriptionStoreFileOperationBase
    {
        protected override void ProcessRecord()
        {
            // With -WhatIf or a declined confirmation, ShouldProcess returns false and nothing is
            // read or sent. The Store's ToString text is the target shown in the prompt.
            if (!ShouldProcess(StoreService.ToString()))
            {
                return; //WhatIf was used
            }
            using (CreateCmdletTracer())
            {
                try
                {
                    string progressMessage = string.Format(
                        Resources.ImportProgressMessage, StoreService, FilePath);
                    // This only stores a fresh ProgressRecord in the inherited Progress field.
                    // Nothing reaches the host until ReportProgress is called.
                    ClearProgress(progressMessage);
                    var controller = new SubscriptionsController();
                    var readSubscriptionsFromFile = ReadSubscriptionsFromFile(FilePath);
                    // ImportSubscriptions resolves the Store before it enumerates the entries, so
                    // an unknown Store raises StoreNotFoundException before any batch is sent.
                    controller.ImportSubscriptions(StoreService, readSubscriptionsFromFile, ChunkSize);
                }
                catch (Exception exception)
                {
                    // The error id is the cmdlet name, a comma and the exception's full type name.
                    // A missing Store, for example, gives an id ending in ",
                    // Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport.StoreNotFoundException".
                    var errorRecord = new ErrorRecord(exception, String.Format("{0}, {1}", 
                        CmdletName, exception.GetType().FullName), ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }
    }
}
