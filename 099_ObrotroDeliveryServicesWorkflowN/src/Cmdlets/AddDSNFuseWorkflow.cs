/*
 * Defines the PowerShell cmdlet Add-DSNFuseWorkflow, built from the Add verb and the noun in
 * Constants. The feature work itself is inherited from AddWebFeatureBase. This class supplies the
 * feature's GUID and wraps the inherited processing in a tracer scope with a catch-all failure
 * handler.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Web.Deployment;

    [Cmdlet(VerbsCommon.Add, Constants.FeatureNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSNFuseWorkflow : AddWebFeatureBase
    {
        /// <summary>
        /// Returns the shared GUID from Constants so the base class works on this feature's
        /// identity.
        /// </summary>
        public override Guid ClassId
        {
            get { return Constants.FeatureClassId; }
        }

        protected override void ProcessRecord()
        {
            // The using block disposes the tracer even when the catch below handles an exception.
            using (this.CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception exception)
                {
                    // Every exception from the base processing goes to WriteFailure rather than
                    // leaving ProcessRecord directly.
                    this.WriteFailure(exception);
                }
            }
        }
    }
}
