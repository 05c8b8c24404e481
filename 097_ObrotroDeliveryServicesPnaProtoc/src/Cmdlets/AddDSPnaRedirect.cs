/*
 * Defines the Add-DSPnaProtocolRedirect PowerShell cmdlet, which runs the inherited web-feature
 * add logic under the redirect's class identifier and passes any exception from that logic to
 * WriteFailure inside a tracing scope.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

    [Cmdlet(VerbsCommon.Add, PnaRedirectInstallerConstants.PnaRedirectNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSPnaRedirect : AddWebFeatureBase
    {
        public override Guid ClassId
        {
            get { return PnaRedirectInstallerConstants.PnaRedirectClassId ; }
        }

        protected override void ProcessRecord()
        {
            // The tracer is disposed on leaving this block, whether the base call succeeds or
            // fails.
            using (this.CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception failure)
                {
                    base.WriteFailure(failure);
                }
            }
        }
    }
}
