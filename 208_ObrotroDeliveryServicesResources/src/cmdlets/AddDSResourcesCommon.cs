namespace Obrotro.DeliveryServices.ResourcesCommon.Installer.cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

    /// <summary>
    /// Cmdlet used to install the Resources Service.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, ResourcesCoreConstants.RESOURCES_COMMON_NOUN,
        ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
    public class AddDSResourcesCommon : AddWebFeatureBase
    {
        /// <summary>
        /// Gets the unique guid to identify the installer.
        /// </summary>
        public override Guid ClassId { get { return ResourcesCoreConstants.RESOURCES_COMMON_CLASS_ID; } }

        /// <summary>
        /// Main processing.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed after the failure is written, so the trace covers both the
            // base processing and the error reporting.
            using (CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    // Every exception is caught and sent through the framework's failure output
                    // instead of being rethrown, so the pipeline does not terminate with it.
                    WriteFailure(ex);
                }
            }
        }
    }
}
