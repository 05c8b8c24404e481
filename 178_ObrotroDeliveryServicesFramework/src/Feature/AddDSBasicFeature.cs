/*
 * Adds a feature instance of a chosen feature class and deploys it into a named folder. The cmdlet
 * first asks ShouldProcess about the folder. It then looks up the class on the framework
 * controller held by the registry and calls the inherited CreateInstance, passing the folder as an
 * extra init entry under the key DeployFolder. The created instance is written to the pipeline.
 * Any exception, including a class that cannot be found, is traced, shown as a warning and then
 * written as a non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Add, "DSBasicFeature", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSBasicFeature : AddFeatureBase
    {
        public const string FeatureNoun = "DSBasicFeature";

        /// <summary>
        /// Bound from the pipeline, so each piped Guid runs ProcessRecord once, and every run uses
        /// the same Folder.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNullOrEmpty]
        public Guid FeatureClassId { get; set; }

        [Parameter(Position = 0, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Folder { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                // With -WhatIf, or when the user declines confirmation, nothing is created and no
                // error or warning is written.
                if (!this.ShouldProcess(Folder))
                {
                    TraceLine("AddDSBasicFeatureBase::ProcessRecord ShouldProcess returned false - user aborted");
                    return;
                }
                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;

                    FeatureClass featureClass = controller.GetClass(this.FeatureClassId);
                    // A null class becomes an exception so that it goes down the same trace,
                    // warning and error path as any other failure.
                    if (featureClass == null)
                    {
                        TraceLine("AddDSBasicFeatureBase::ProcessRecord The feature class {0} could not be found!", FeatureClassId);
                        throw new FeatureClassNotFoundException(this.FeatureClassId);
                    }

                    // For Folder "C:\Deploy" the extra data is the single pair DeployFolder =
                    // "C:\Deploy".
                    var additionalInitData = new Dictionary<string, string> { { "DeployFolder", Folder } };

                    var instance = this.CreateInstance(featureClass, null, additionalInitData);

                    this.WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    this.WriteObject(instance);
                    TraceLine("AddDSBasicFeatureBase::ProcessRecord completed.");
                }
                catch (Exception e)
                {
                    TraceLine("AddDSBasicFeatureBase::ProcessRecord Exception {0}", e);
                    this.WriteWarning(FrameworkStepsResources.AdditionFailure);
                    ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }
    }
}
