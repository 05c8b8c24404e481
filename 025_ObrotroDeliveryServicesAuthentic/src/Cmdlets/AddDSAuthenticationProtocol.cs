/*
 * Add-DSAuthenticationProtocol takes a feature class Guid from a parameter or the pipeline and
 * returns it as ClassId. It then runs the base add-protocol processing inside a tracer scope,
 * catching any exception and passing it to WriteFailure.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;

namespace Obrotro.DeliveryServices.Authentication.Services.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Add, "DSAuthenticationProtocol", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSAuthenticationProtocol : AddProtocolFeatureBase
    {
        private const string NounName = "DSAuthenticationProtocol";

        [Parameter(Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public Guid FeatureClassId { get; set; }

        public override Guid ClassId
        {
            get
            {
                return FeatureClassId;
            }
        }

        protected override void ProcessRecord()
        {
            // The using block disposes the tracer whether base processing succeeds or throws.
            using (this.CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    WriteFailure(ex);
                }
            }
        }
    }
}
