/*
 * Lists the feature instances already added to a WebReceiver service as a PowerShell cmdlet. It
 * asks WebReceiverManagement for the service's child features. When Name is given, it keeps only
 * the instances whose read-only "Name" entry matches it, ignoring case. Each matching instance is
 * written to the pipeline. Errors are logged, traced and written as non-terminating errors so
 * other piped services are still handled.
 */
namespace Obrotro.StoreFront.WebReceiver
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.WebReceiver.Properties;

    /// <summary>
    /// The Get-STFWebReceiverFeature cmdlet gets the feature instances that have been added to the specified WebReceiver service
    /// </summary>
    [CmdletDescription(
        "Gets the web receiver features",
        "Gets the feature instances that have been added to the specified WebReceiver service.")]   
    [CmdletExample(ExampleName = "Get all WebReceiver feature instances.", ExampleCommand = "$rfw = Get-STFWebReceiverService -VirtualPath /Obrotro/StoreWeb\r\nGet-STFWebReceiverFeature -WebReceiverService $rfw")]
    [CmdletExample(ExampleName = "Get the AuthSDK U2F WebReceiver feature instance.", ExampleCommand = "$rfw = Get-STFWebReceiverService -VirtualPath /Obrotro/StoreWeb\r\nGet-STFWebReceiverFeature -Name U2FReceiverPlugin -WebReceiverService $rfw")]
    [CmdletRelatedCmdlets(typeof(AddWebReceiverFeature), typeof(RemoveWebReceiverFeature))]
    [Cmdlet(VerbsCommon.Get, "STFWebReceiverFeature", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GetWebReceiverFeature : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeature";
   
        /// <summary>
        /// Optional. If it is omitted, Name stays null and every child feature is returned.
        /// ValidateNotNullOrEmpty rejects an empty string, so null is the only "no filter" value.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The name of the WebReceiver feature.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service for which to list the added features.")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // ShouldProcess returns false under -WhatIf or a declined confirmation, and no
                // objects are written then.
                if (!ShouldProcess(WebReceiverService.ToString()))
                    return;

                TraceLine(string.Format("{0}::ProcessRecord WebReceiver: {1}, Name: {2}", CmdletName, WebReceiverService, Name ?? string.Empty));

                var management = new WebReceiverManagement(FrameworkManagement);

                // Returns the instances attached to this one service, not every instance in the
                // framework.
                var plugins = management.GetWebReceiverChildFeatures(WebReceiverService);
                if (Name != null)
                {
                    // The filter reads ReadOnlyData["Name"] and casts it to string.
                    // "u2freceiverplugin" and "U2FReceiverPlugin" both match because the
                    // comparison ignores case.
                    plugins = plugins.Where(
                        inst => Name.Equals((string)inst.ReadOnlyData["Name"], StringComparison.OrdinalIgnoreCase));
                }

                // ToList enumerates the whole filtered sequence before writing. An error raised
                // while enumerating therefore reaches the catch block before any instance for this
                // service has been written.
                plugins.ToList().ForEach(WriteObject);

                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception e)
            {
                // Logging
                LogException(e, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory, false);

                // Tracing
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));

                // PowerShell
                WriteError(new ErrorRecord(
                    new Exception(string.Format(Resources.GetWebReceiverFeatureError, e.Message), e),
                    e.GetType().FullName,
                    ErrorCategory.NotSpecified,
                    null));
            }
        }
    }
}
