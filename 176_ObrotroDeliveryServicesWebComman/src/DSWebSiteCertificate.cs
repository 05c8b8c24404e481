using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    /// <summary>
    /// Gets a sites certificate
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DSWebSiteCertificate")]
    public class DSWebSiteCertificate : DSCmdletBase
    {
        protected const string Noun = "DSWebSiteCertificate";

        /// <summary>
        /// The WebSite Id for the PN site
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false)]
        public uint SiteId { get; set; }

        /// <summary>
        /// Gets the certificate of the first binding of the PN web site in IIS that has one.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                var iisManager = IisManagerFactory.Create();
                var webSite = iisManager.FindSite(SiteId);
                if (webSite == null)
                {
                    // A missing site is turned into an exception so it reaches the caller as an
                    // error record, not as a null certificate.
                    throw new WebSiteNotFoundException();
                }

                // Only the first binding with a certificate is used; later bindings are ignored
                // even if they hold different certificates.
                var binding = webSite.Bindings.FirstOrDefault(b => b.Certificate != null);
                // A site with no certificate on any binding writes null rather than an error.
                WriteObject(binding == null ? null : binding.Certificate);
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
