using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    /// <summary>
    /// Creates a site redirect to a specified destination
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "DSSiteRedirect")]
    public class SetDSSiteRedirect : PSCmdlet
    {
        /// <summary>
        /// The websiteId to create the redirect for
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false)]
        public long SiteId { get; set; }

        /// <summary>
        /// The site to redirect to (optional parameter for Delete)
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false)]
        public String Destination { get; set; }

        /// <summary>
        /// Sets a redirect or empty location header for the PN web Site.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                var iisManager = IisManagerFactory.Create();
                // Destination is optional and may be null here; what a null destination does is up
                // to SetSiteRedirect.
                iisManager.SetSiteRedirect(this.SiteId, Destination);
            }
            catch (Exception e)
            {
                // Errors do not terminate, so a caller has to check the error stream to know the
                // redirect was not applied.
                var errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(errorRecord);
            }
        }
    }
}
