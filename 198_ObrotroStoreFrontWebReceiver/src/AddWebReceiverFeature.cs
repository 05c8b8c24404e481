/*
 * Adds one installed feature class to a WebReceiver service as a PowerShell cmdlet. The caller
 * names the class either by its Name or by its type Guid, and the parameter set chosen selects the
 * lookup in the framework's installed feature classes. The class found is passed with the piped or
 * given service to WebReceiverManagement.AddWebReceiverFeature. ProcessRecord runs once per
 * service received. A failure for one service is logged, traced and written as a non-terminating
 * error, so later services in the pipeline are still processed.
 */
namespace Obrotro.StoreFront.WebReceiver
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.WebReceiver.Properties;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;

    /// <summary>
    /// The Add-STFWebReceiverFeature cmdlet adds a single feature to the specified WebReceiver service
    /// </summary>
    [CmdletDescription(
            "Add a feature to the WebReceiver service",
            "Adds a single feature to the specified WebReceiver service.")]
    [CmdletExample(ExampleName = "Add a WebReceiver feature", ExampleCommand = "$rfw = Get-STFWebReceiverService -VirtualPath /Obrotro/StoreWeb\r\nAdd-STFWebReceiverFeature -Name CustomSDK -WebReceiverService $rfw", ExampleRemarks = "Add the feature \"CustomSDK\" to the WebReceiver service /Obrotro/StoreWeb")]
    [CmdletExample(ExampleName = "Add the AuthSDK U2F WebReceiver feature", ExampleCommand = "$webReceiverPackage = Get-STFPackage | Where-Object { $_.Title -eq \"WebReceiver\" }\r\n# Get features that can be added to WebReceiver\r\n$webReceiverFeatures = Get-STFPackage | Where-Object { $_.ParentIdentifier -eq $webReceiverPackage.Identifier }\r\n# Verify the U2F Receiver Plugin is installed\r\n$u2f = $webReceiverFeatures | Where-Object { $_.Title -eq \"U2FReceiverPlugin\" }\r\nif($u2f)\r\n{\r\n    $rfw = Get-STFWebReceiverService -VirtualPath /Obrotro/StoreWeb\r\n    Add-STFWebReceiverFeature -Name $u2f.Title -WebReceiverService $rfw\r\n}", ExampleRemarks = "Add the AuthSDK feature \"U2FReceiverPlugin\" to the WebReceiver service /Obrotro/StoreWeb")]
    [CmdletRelatedCmdlets(typeof(RemoveWebReceiverFeature), typeof(GetWebReceiverFeature))]
    [Cmdlet(VerbsCommon.Add, "STFWebReceiverFeature", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class AddWebReceiverFeature : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeature";
        private const string ParamSetName = "Name";
        private const string ParamSetId = "Id";

        /// <summary>
        /// Belongs to the "Name" parameter set and excludes FeatureClassId, so exactly one of the
        /// two identifies the class. Name stays null when the Id set is used, which is why later
        /// messages fall back with Name ?? FeatureClassId.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName= ParamSetName, HelpMessage = "The name of the WebReceiver feature.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamSetId, HelpMessage = "The type id of the WebReceiver feature.")]
        [ValidateNotNullOrEmpty]
        public Guid FeatureClassId { get; set; }

        /// <summary>
        /// Taken from the pipeline, so several services piped in each get the same feature added in
        /// separate ProcessRecord calls.
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service to add the feature to.")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer(CmdletName))
            {
                // Every exception below, including the not-found case, is caught and turned into a
                // non-terminating error instead of stopping the pipeline.
                try
                {
                    // ShouldProcess returns false under -WhatIf or when the user declines
                    // confirmation, and the method then returns without adding anything.
                    if (!ShouldProcess(WebReceiverService.ToString()))
                        return;

                    TraceLine(string.Format("{0}::ProcessRecord WebReceiver: {1}, Features: {2}",
                        CmdletName, WebReceiverService, Name ?? FeatureClassId.ToString()));

                    // A name match ignores case and takes the first class found. An Id match
                    // compares the class Type Guid. For example, -Name u2freceiverplugin finds a
                    // class named U2FReceiverPlugin.
                    var fclass = (base.ParameterSetName == ParamSetName) 
                        ? FrameworkManagement.FrameworkController.FeatureClasses.FirstOrDefault(cls => cls.Name.Equals(Name, StringComparison.OrdinalIgnoreCase))
                        : FrameworkManagement.FrameworkController.FeatureClasses.FirstOrDefault(cls => cls.Type == FeatureClassId);
                    // A null result means no installed class matched. The exception thrown here is
                    // caught below and reported through WriteError.
                    if (fclass == null)
                    {
                        throw new FeatureClassNotFoundException(
                            string.Format("The feature class {0} is not installed so cannot be added.", Name ?? FeatureClassId.ToString()));
                    }

                    // A new management wrapper is built over the shared FrameworkManagement for
                    // each record, and the actual change to the service is made by
                    // AddWebReceiverFeature.
                    var management = new WebReceiverManagement(FrameworkManagement);
                    management.AddWebReceiverFeature(WebReceiverService, fclass);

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
                        new Exception(string.Format(Resources.AddWebReceiverFeatureError, e.Message), e),
                        e.GetType().FullName,
                        ErrorCategory.NotSpecified,
                        null));
                }
            }
        }
    }
}
