/*
 * Removes a feature from a WebReceiver service as a PowerShell cmdlet, selected in one of three
 * ways given by parameter sets. With Name or FeatureClassId, the cmdlet finds an installed feature
 * class and asks WebReceiverManagement to remove that class from the service. With
 * FeatureInstanceId, it finds one framework feature instance by Id and passes that instead. A
 * switch on ParameterSetName picks the path. Every failure, including an unmatched class or
 * instance, is logged, traced and written as a non-terminating error so other piped services are
 * still processed.
 */
namespace Obrotro.StoreFront.WebReceiver
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.WebReceiver.Properties;

    /// <summary>
    /// The Remove-STFWebReceiverFeature cmdlet removes a single feature from the specified WebReceiver service
    /// </summary>
    [CmdletDescription(
        "Remove a feature from the WebReceiver service",
        "Removes a single feature from the specified WebReceiver service.")]    
    [CmdletExample(ExampleName = "Remove a WebReceiver feature", ExampleCommand = "$rfw = Get-STFWebReceiverService -VirtualPath /Obrotro/StoreWeb\r\nRemove-STFWebReceiverFeature -Name CustomSDK -WebReceiverService $rfw", ExampleRemarks = "Remove the feature \"CustomSDK\" from the WebReceiver service /Obrotro/StoreWeb")]
    [CmdletExample(ExampleName = "Remove the AuthSDK U2F WebReceiver feature", ExampleCommand = "$webReceiverPackage = Get-STFPackage | Where-Object { $_.Title -eq \"WebReceiver\" }\r\n# Get features that can be removed from WebReceiver\r\n$webReceiverFeatures = Get-STFPackage | Where-Object { $_.ParentIdentifier -eq $webReceiverPackage.Identifier }\r\n# Verify the U2F Receiver Plugin is installed\r\n$u2f = $webReceiverFeatures | Where-Object { $_.Title -eq \"U2FReceiverPlugin\" }\r\nif($u2f)\r\n{\r\n    $rfw = Get-STFWebReceiverService -VirtualPath /Obrotro/StoreWeb\r\n    Remove-STFWebReceiverFeature -Name $u2f.Title -WebReceiverService $rfw\r\n}", ExampleRemarks = "Remove the AuthSDK feature \"U2FReceiverPlugin\" from the WebReceiver service /Obrotro/StoreWeb")]
    [CmdletRelatedCmdlets(typeof(AddWebReceiverFeature), typeof(GetWebReceiverFeature))]
    [Cmdlet(VerbsCommon.Remove, "STFWebReceiverFeature", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class RemoveWebReceiverFeature : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeature";
        private const string ParamSetName = "Name";
        private const string ParamSetInstanceId = "InstanceId";
        private const string ParamSetClassId = "ClassId";

        // The three mandatory identifiers sit in separate parameter sets, so PowerShell accepts
        // exactly one of Name, FeatureInstanceId or FeatureClassId per call.
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamSetName, HelpMessage = "The name of the WebReceiver feature.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        // Used only by the InstanceId set. It identifies one existing instance rather than a
        // class.
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamSetInstanceId, HelpMessage = "The instance id of the WebReceiver feature.")]
        [ValidateNotNullOrEmpty]
        public Guid FeatureInstanceId { get; set; }

        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamSetClassId, HelpMessage = "The instance id of the WebReceiver feature.")]
        [ValidateNotNullOrEmpty]
        public Guid FeatureClassId { get; set; }

        // This parameter belongs to every set and takes pipeline input, so each piped service goes
        // through the whole removal separately.
        [Parameter(Position = 4, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service to remove the feature from.")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer(CmdletName))
            {
                // Exceptions from the lookups and the removal all land in the catch below and
                // become non-terminating errors.
                try
                {
                    // ShouldProcess returns false under -WhatIf or when confirmation is declined,
                    // and nothing is removed then.
                    if (!ShouldProcess(WebReceiverService.ToString()))
                        return;

                    TraceLine(string.Format("{0}::ProcessRecord WebReceiver: {1}, Features: {2}", CmdletName, WebReceiverService, Name ?? FeatureInstanceId.ToString()));

                    var management = new WebReceiverManagement(FrameworkManagement);

                    // ParameterSetName is one of the three set names declared above. The default
                    // branch therefore handles only the ClassId set.
                    switch (ParameterSetName)
                    {
                        // The name is matched against installed classes ignoring case, and the
                        // first match is used. The class, not a specific instance, is handed to
                        // RemoveWebReceiverFeature.
                        case ParamSetName:
                            // Remove instances of the class.
                            var fclass = FrameworkManagement.FrameworkController.FeatureClasses.FirstOrDefault(cls => cls.Name.Equals(Name, StringComparison.OrdinalIgnoreCase));
                            if (fclass == null)
                            {
                                throw new FeatureClassNotFoundException(string.Format("The feature class {0} is not installed so an instance of it cannot be removed..", Name ?? FeatureInstanceId.ToString()));
                            }
                            management.RemoveWebReceiverFeature(WebReceiverService, fclass);
                            break;

                        // The Id is searched across all FeatureInstances known to the framework
                        // controller, not only those of this service. The instance found is then
                        // passed with the service to the instance overload of
                        // RemoveWebReceiverFeature.
                        case ParamSetInstanceId:
                            // Remove specific instance.
                            var finstance = FrameworkManagement.FrameworkController.FeatureInstances.FirstOrDefault(cls => cls.Id == FeatureInstanceId);
                            if (finstance == null)
                            {
                                throw new FeatureInstanceNotFoundException(string.Format("The feature instance {0} was not found so cannot be removed.", FeatureInstanceId));
                            }
                            management.RemoveWebReceiverFeature(WebReceiverService, finstance);
                            break;

                        // This branch reuses the fclass variable declared in the Name case. C#
                        // scopes a variable declared in a switch section to the whole switch
                        // block, and it is assigned here before use.
                        default:
                            // This branch matches on the class Type Guid, the same field the add
                            // cmdlet's Id set compares.
                            fclass = FrameworkManagement.FrameworkController.FeatureClasses.FirstOrDefault(cls => cls.Type.Equals(FeatureClassId));
                            if (fclass == null)
                            {
                                // Name is null in this parameter set, so the message shows the
                                // class Guid.
                                throw new FeatureClassNotFoundException(string.Format("The feature class {0} is not installed so an instance of it cannot be removed..", Name ?? FeatureClassId.ToString()));
                            }
                            management.RemoveWebReceiverFeature(WebReceiverService, fclass);
                            break;
                    }

                    // This line is reached only when one of the three branches finished without
                    // throwing.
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
                        new Exception(string.Format(Resources.RemoveWebReceiverFeatureError, e.Message), e),
                        e.GetType().FullName,
                        ErrorCategory.NotSpecified,
                        null));
                }
            }
        }
    }
}
