/*
 * Replaces the subscriptions of a Store with the contents of a file. Existing entries are first
 * marked deleted through SubscriptionsController. The file's entries are then read with the
 * inherited ReadSubscriptionsFromFile and sent in batches of ChunkSize. Each controller call looks
 * the Store up again by site id and virtual path, and an exception from either step becomes a
 * non-terminating error record.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    /// <remarks>
    /// Exposes csv subscription restore for user subscriptions
    /// </remarks>
    [CmdletDescription("Restore subscriptions to given Store",
        "Restore user subscriptions to a Store from a text file in the correct csv format.",
        Notes = "The cmdlet replaces the all of the existing data with what is contained in the file.")]
    [CmdletExample(
        ExampleName = "Restore subscriptions",
        ExampleCommand = "$store = Get-STFStoreService\r\n" +
        "Restore-STFStoreSubscriptions -StoreService $store -FilePath \"$env:userprofile\\desktop\\Export.txt\"",
        ExampleRemarks = "Restore subscriptions into the only configured Store.")]
    [CmdletRelatedCmdlets(typeof(ExportStoreSubscriptions),
        typeof(ImportStoreSubscriptions))]
    [Cmdlet(VerbsData.Restore, "STFStoreSubscriptions", SupportsShouldProcess = false,
        ConfirmImpact = ConfirmImpact.Low, DefaultParameterSetName = "StoreObjectSet")]
    public class RestoreStoreSubscriptions : SubscriptionStoreFileOperationBase
    {
        protected override void ProcessRecord()
        {
            // When ShouldProcess returns false the Store is left as it is: no entry is marked
            // deleted and the file is not read.
            if (!ShouldProcess(StoreService.ToString()))
            {
                return; //WhatIf was used
            }
            using (CreateCmdletTracer())
            {
                try
                {
                    // Marking must come first: done after the import, it would also mark the new
                    // entries deleted. Because it runs before the file is read, a failure while
                    // reading or importing is reported after the old entries are already marked
                    // deleted, with none or only part of the file added.
                    var controller = new SubscriptionsController();
                    //Mark existing subscriptions deleted.
                    controller.MarkSubscriptionsDeleted(StoreService);

                    //Now add new subscriptions that have come read from the file read
                    var readSubscriptionsFromFile = ReadSubscriptionsFromFile(FilePath);
                    controller.ImportSubscriptions(StoreService, readSubscriptionsFromFile, ChunkSize);
                }
                catch (Exception exception)
                {
                    // Uses the same error id scheme as the import cmdlet: cmdlet name, a comma,
                    // then the exception's full type name.
                    var errorRecord = new ErrorRecord(exception, String.Format("{0}, {1}", 
                        CmdletName, exception.GetType().FullName), ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }
    }
}
