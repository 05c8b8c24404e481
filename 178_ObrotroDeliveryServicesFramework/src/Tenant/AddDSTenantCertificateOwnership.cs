/*
 * Records in the framework configuration that a tenant owns the certificate with the given
 * thumbprint. The tenant id text is parsed into a Guid first. The certificate store is then
 * searched by thumbprint, and ownership is added and saved only when at least one certificate
 * matches. A missing certificate, a malformed tenant id and a controller failure all reach the
 * single catch block, which traces the exception and writes a non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    
    using Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions;
    using Obrotro.DeliveryServices.Framework.Administration.Properties;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;

    /// <summary>
    /// Add the tenant certificate ownership.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, TenantCertificateOwnershipNoun, SupportsShouldProcess = false)]
    public class AddDSTenantCertificateOwnership : DSTenantBase
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the certificate thumbprint.
        /// </summary>
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Thumbprint { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
                    // This parse runs before the store lookup, so a malformed TenantId fails with
                    // FormatException without searching for the certificate.
                    var newTenantId = new Guid(TenantId);
                    ICertificateStore certificateStore = new CertificateStoreBase();

                    IList<X509Certificate2> certificateList = certificateStore.GetCertificate(Thumbprint);

                    // A null result and an empty list both count as not found. In either case the
                    // controller is never called and nothing is saved.
                    if (certificateList == null || certificateList.Count == 0)
                    {
                        TraceLine("Certificate with thumbprint {0} not found",Thumbprint);
                        // The exception is thrown inside the try, so this cmdlet's own catch turns
                        // it into an error record whose ErrorId is the exception's full type name.
                        throw new CertificateNotFoundException(
                            string.Format(Resources.CertificateNotFoundError, Thumbprint));
                    }
                    TraceLine("Adding tenant '{0}' as owner of certificate with thumbprint '{1}'", TenantId, Thumbprint);
                    // The thumbprint stored is the string the caller passed, not a value read back
                    // from the matched certificate.
                    controller.AddTenantCertificateOwnership(newTenantId, Thumbprint);
                    controller.Save();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    var err = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(err);
                }
            }
        }
    }
}
