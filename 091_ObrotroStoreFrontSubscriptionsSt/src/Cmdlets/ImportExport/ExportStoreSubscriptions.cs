/*
 * Writes a Store's subscriptions to a new text file, one serialized entry per line. ProcessRecord
 * refuses an existing file, opens a StreamWriter, and hands SubscriptionsController the Store, the
 * Export and ReportProgress callbacks, ChunkSize and an optional date. The controller calls Export
 * for each subscription, and Export appends a line and counts it. The Writer property and the
 * Exported counter are the state shared between ProcessRecord and that callback, so the writer
 * must be assigned before the controller starts.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    using System;
    using System.Management.Automation;
    using System.Diagnostics.CodeAnalysis;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Model.Store;
    using System.IO;
    using Obrotro.StoreFront.SubscriptionsStore.Properties;
    using Resources = Obrotro.StoreFront.SubscriptionsStore.Properties.Resources;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;

    /// <summary>
    /// Two parameter sets exist, with StoreObjectSet as the default. StoreService, FilePath and
    /// ChunkSize are not declared here and come from the base class.
    /// </summary>
    [CmdletDescription(
        "Export subscriptions from a given Store",
        "Export user subscriptions from a Store to a text file in csv format."
    ), CmdletExample(
        ExampleName = "Export from Store by friendly name",
        ExampleCommand = @"
$store=Get-STFStoreService -VirtualPath /Obrotro/Store
$StopWatch = [System.Diagnostics.Stopwatch]::StartNew()
Export-STFStoreSubscriptions -StoreService $store -FilePath ""$env:userprofile\desktop\Export.txt""
$StopWatch.Stop()
Write-host ""Total Elapsed Time: $($StopWatch.Elapsed.ToString())""",
        ExampleRemarks = "Exports the subscriptions from the Store named \"Store\" and outputs the total time taken.",
        ExampleOutput = @"Total Elapsed Time: 00:00:05.3674858"), CmdletExample(
        ExampleName = "Export from Store by object",
        ExampleCommand = @"$store = Get-STFStoreService
Export-STFStoreSubscriptions -StoreService $store -FilePath ""$env:userprofile\desktop\Export.txt""",
        ExampleRemarks = "Exports all subscriptions from the only configured Store."
    ),

    CmdletRelatedCmdlets(
        typeof(ImportStoreSubscriptions), typeof(RestoreStoreSubscriptions)),

    Cmdlet(VerbsData.Export, "STFStoreSubscriptions", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low, DefaultParameterSetName = "StoreObjectSet")
    ]
    public class ExportStoreSubscriptions : SubscriptionStoreFileOperationBase
    {
        /// <summary>
        /// Shared help text used by both parameter attributes on UpdatedSince.
        /// </summary>
        private const string ExportSubscriptionsOlderThanTheDateTimeLastUpdated = "Export subscriptions older than the date time last updated";
        /// <summary>
        /// Set in ProcessRecord before the export starts and read by Export, because the controller
        /// calls Export with only a subscription and no writer.
        /// </summary>
        private StreamWriter Writer { get; set; }
        /// <summary>
        /// Count of lines written by Export, reset to zero at the start of each ProcessRecord and
        /// reported when the export finishes.
        /// </summary>
        private int Exported { get; set; }

        #region Parameters

        /// <summary>
        /// Declared in both parameter sets so it works however the Store is chosen. When left null,
        /// the controller receives null in place of a date.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "StoreNameSet", HelpMessage = ExportSubscriptionsOlderThanTheDateTimeLastUpdated), 
        Parameter(Mandatory = false, ParameterSetName = "StoreObjectSet", HelpMessage = ExportSubscriptionsOlderThanTheDateTimeLastUpdated)]
        public DateTime? UpdatedSince { get; set; }

        #endregion

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Cmdlet exception handling")]
        protected override void ProcessRecord()
        {
            if(!ShouldProcess(StoreService.ToString())) return;
            // The tracer is disposed when this block ends, on both the success path and the error
            // path.
            using (CreateCmdletTracer())
            {
                try
                {
                    // An existing file is never overwritten. The check fails before the writer
                    // opens, and the throw becomes an error record below.
                    if (File.Exists(FilePath))
                        throw new Exception(Resources.FileAlreadyExists);
                    WriteVerbose("Exporting subscription entries from Store: {0} to file: {1}", StoreService.ToString(), FilePath);
                    // Progress is reset with a message naming the Store and the file, then set to
                    // 0 so reporting starts from zero.
                    ClearProgress(string.Format(Resources.ExportProgressMessageFormat, StoreService, FilePath));
                    ReportProgress(0);
                    Exported = 0;
                    // The writer is stored in the Writer property in the same statement so Export
                    // can reach it. 'false' means create or truncate, not append. The using block
                    // closes the file once the controller returns or throws.
                    using (var writer = Writer = new StreamWriter(FilePath, false))
                    {
                        if(UpdatedSince != null)
                        {
                            // Converted to UTC before use. A value of Unspecified kind is treated
                            // as local time, so on a UTC+2 machine 10:00 becomes 08:00 UTC.
                            UpdatedSince = UpdatedSince.Value.ToUniversalTime();
                            TraceLine("Exporting subscription entries updated since '{0}'", UpdatedSince.Value);
                            WriteVerbose("Exporting subscription entries updated since '{0}'", UpdatedSince.Value);
                            // Export and ReportProgress are passed as callbacks while the writer
                            // is still open inside this using block.
                            new SubscriptionsController().ExportSubscriptions(StoreService, Export, ReportProgress, ChunkSize, UpdatedSince.Value);
                        }
                        else
                        {
                            new SubscriptionsController().ExportSubscriptions(StoreService, Export, ReportProgress, ChunkSize, null);
                        }
                    }
                    // Reached only when the export finished without throwing.
                    WriteVerbose("{0} subscriptions were exported", Exported);
                }
                catch (Exception ex)
                {
                    // The error id combines the cmdlet name and the exception type, in the form
                    // "<cmdlet name>, System.IO.IOException".
                    var errorRecord = new ErrorRecord(ex, string.Format("{0}, {1}", CmdletName, ex.GetType().FullName), ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }

        private void Export(SubscriptionInfoWithUserName subscription)
        {
            // Returns silently when no writer is set or the controller supplies a null entry, so
            // such entries are neither written nor counted.
            if (Writer == null || subscription == null)
                return;
            // Each subscription's Serialize output becomes one line of the file, and Exported
            // counts only lines actually written.
            Writer.WriteLine(subscription.Serialize());
            ++Exported;
        }
    }
}
