/*
 * Asks the framework controller to check whether a feature instance owns a certificate, after
 * first making sure the certificate can be found by thumbprint. The lookup goes through a new
 * CertificateStoreBase. A null or empty result raises CertificateNotFoundException with a
 * formatted resource message, so the controller is never asked about a thumbprint the store does
 * not return. Nothing is written to the pipeline. Any exception from the lookup or the check is
 * traced and written as a non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions;
    using Obrotro.DeliveryServices.Framework.Administration.Properties;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

    [Cmdlet(VerbsData.Compare, "DSFeatureInstanceCertificateOwnership")]
    public class CompareDSFeatureInstanceCertificateOwnership : DSCmdletBase
    {
        protected const string CertificateOwnershipNoun = "DSFeatureInstanceCertificateOwnership";

        [Parameter(Mandatory = true)]
        [ValidateNotNull]
        public IFeatureInstance Instance { get; set; }

        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Thumbprint { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    // The controller is fetched before the certificate lookup, so a registry
                    // failure is reported even when the thumbprint is unknown.
                    var controller = DSRegistry.GetRegistry().FrameworkController;

                    ICertificateStore certificateManager = new CertificateStoreBase();
                    var certificate = certificateManager.GetCertificate(this.Thumbprint);
                    // A null result and an empty collection are both treated as not found.
                    if (certificate == null || certificate.Count == 0)
                    {
                        TraceLine("Error: Certificate with thumbprint {0} not found", Thumbprint);
                        throw new CertificateNotFoundException(string.Format(Resources.CertificateNotFoundError, Thumbprint));
                    }

                    TraceLine("Comparing instance '{0}' ownership of certificate '{1}'", this.Instance.Id, this.Thumbprint);

                    // The controller receives the instance's Id, not the instance object itself.
                    controller.CheckInstanceCertificateOwnership(Instance.Id, Thumbprint);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }

    }
}
