/*
 * Defines the Add-StoreServiceRecordFeature cmdlet, which leaves the installation work to
 * AddWebFeatureBase and supplies only the shared class id.
 */
namespace Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer.cmdlets
{
    using System;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

    using System.Management.Automation;

    [Cmdlet(VerbsCommon.Add, StringConstants.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddStoreServiceRecordFeature : AddWebFeatureBase
    {
        public override Guid ClassId
        {
            get { return StringConstants.ClassId; }
        }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                // Any exception from the base processing goes to WriteFailure instead of leaving
                // ProcessRecord, and the tracer stays open until that report is written.
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception exc)
                {
                    WriteFailure(exc);
                }
            }
        }
    }
}
