/*
 * Holds the logging category and event codes for this workflow integration, and formats the one
 * warning logged when a resource's workflow cannot be reached.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    [LoggingConstantsClass]
    internal class LogHelper
    {
        [LoggingCategory("Nfuse Workflow Integration")]
        public static readonly short NFuseWorkflowIntegationCategory = 2652;

        public static readonly short SubscriptionQuestionTextMissingErrorCode = 1;
        public static readonly short SubscriptionQuestionUrlMissingErrorCode = 2;
        public static readonly short WorkflowUnavailableWarningCode = 3;
        public static readonly short WorkflowExecutionErrorCode = 4;

        public static readonly short WorkflowConflictingKeywordsWarningCode = 5;


        /// <summary>
        /// The adaptor name fills the first placeholder of the resource template and the exception
        /// the second; the message is logged as a warning with code 3 under category 2652, with
        /// null passed for the fourth argument.
        /// </summary>
        internal static void WorkflowUnavailableWarning(string adaptorConfigName, System.Exception ex)
        {
            Logger.LogMessage(
                WorkflowUnavailableWarningCode,
                NFuseWorkflowIntegationCategory,
                MessageType.Warning,
                null,
                string.Format(Properties.Resources.WorkflowUnavailableWarning, adaptorConfigName, ex));
        }

    }
}
