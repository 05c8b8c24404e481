/*
 * Cmdlet base that provides a ChunkSize parameter, defaulting to 100, and a shared progress
 * record. ClearProgress must create the record first; until then ReportProgress does nothing.
 */
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.SubscriptionsStore.Properties;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    /// <summary>
    /// Exposes base functionality for StoreFront subscriptions.
    /// </summary>
    public class SubscriptionStoreCmdletBase : SDKCmdletBase
    {
        [Parameter(Mandatory = false, HelpMessage = "Chunk size for splitting data. " +
            "Only appropriate for very large datasets if connectivity issues are seen.")]
        public int ChunkSize { get; set; }

        protected SubscriptionStoreCmdletBase()
        {
            // Set in the constructor so that leaving out -ChunkSize keeps 100. Parameter binding
            // replaces the value when the parameter is given.
            ChunkSize = DefaultChunkSize;
        }

        protected void ClearProgress(string progressMessage)
        {
            // Replaces any earlier record, so the percentage starts over with the new message.
            Progress = new ProgressRecord(1, Resources.ProgressLabel, progressMessage);
        }

        protected void ReportProgress(int percentComplete)
        {
            if (Progress == null)
            {
                return;
            }
            Progress.PercentComplete = percentComplete;
            WriteProgress(Progress);
        }
        
        protected ProgressRecord Progress;

        public static readonly int DefaultChunkSize = 100;
    }
}
