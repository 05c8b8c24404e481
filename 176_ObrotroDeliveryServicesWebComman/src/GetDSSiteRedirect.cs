/*
 * A cmdlet that reads the redirect setting of one IIS site by id through a factory-created manager
 * and writes whatever GetSiteRedirect returns.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    /// <summary>
    /// Gets a site's redirect destination
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DSSiteRedirect")]
    public class GetDSSiteRedirect : PSCmdlet
    {
        internal const string SiteRedirectNoun = "DSSiteRedirect";

        /// <summary>
        /// The websiteId the redirect is for
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false)]
        public long SiteId { get; set; }

        /// <summary>
        /// Retrieves site redirect information.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                var iisManager = IisManagerFactory.Create();
                // The result is written as it is, so its shape depends on the manager. An error
                // leaves the output empty and raises a non-terminating error named after the
                // exception type.
                WriteObject(iisManager.GetSiteRedirect(this.SiteId));
            }
            catch (Exception e)
            {
                var errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(errorRecord);
            }
        }
    }
}
