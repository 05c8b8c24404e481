/*
 * Writes the strict transport security settings held in a WebReceiver service's server settings.
 * For each non-null service bound from position one or the pipeline, ProcessRecord writes
 * WebReceiver.ServerSettings.StrictTransportSecurity without altering it. Failures are logged and
 * written as non-terminating errors under NotSpecified, with no trace line.
 */
using System;
using System.Management.Automation;

using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// Gets the WebReceiver strict transport security settings.
    /// </summary>
    [CmdletDescription(
        "Get the WebReceiver strict transport security settings",
        "Get the WebReceiver strict transport security settings.")]
    [CmdletExample(
        ExampleName = "Get strict transport security settings",
        ExampleCommand = "Enabled        : False\r\nPolicyDuration : 90.00:00:00",
        ExampleRemarks = "Get the WebReceiver strict transport security settings for /Obrotro/StoreWeb.")]
    [CmdletAttribute(
        VerbsCommon.Get, "STFWebReceiverStrictTransportSecurity", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [CmdletRelatedCmdlets(typeof(SetWebReceiverStrictTransportSecurity))]
    [OutputType(typeof(StrictTransportSecurity))]
    public class GetWebReceiverStrictTransportSecurity : SDKCmdletBase
    {
        private const string Noun = "WebReceiverStrictTransportSecurity";

        #region Service

        /// <summary>
        /// Service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        #endregion

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Reaching through WebReceiver and ServerSettings throws if either is null. That
                // exception is caught below instead of ending the pipeline.
                WriteObject(WebReceiverService.WebReceiver.ServerSettings.StrictTransportSecurity);
            }
            catch (Exception ex)
            {
                // The error id is the exception's full type name and no target object is set, so
                // the record names only the kind of failure.
                LogException(ex, 1, 2855, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }   
    }
}
