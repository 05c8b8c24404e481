/*
 * A cmdlet that lists IIS sites from a factory-created manager and writes each kept site to the
 * pipeline. A site is kept only if it passes both an optional name filter and an optional id
 * filter.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    /// <summary>
    /// Gets a list of web sites
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DSWebSite")]
    public class GetDSWebSites : PSCmdlet
    {
        private const string SitesNoun = "DSWebSite";

        /// <summary>
        /// The name of the site
        /// </summary>
        [Parameter(Position = 0, Mandatory = false)]
        public string Name { get; set; }

        /// <summary>
        /// The id of the site
        /// </summary>
        [Parameter(Position = 0, Mandatory = false)]
        public long? SiteId { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var iisManager = IisManagerFactory.Create();
                // ToList builds the full filtered list before any site is written.
                iisManager.Sites.Where(WebSitePassesFilter).ToList().ForEach(WriteObject);
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        private bool WebSitePassesFilter(IWebSite site)
        {
            var passesNameFilter = Name == null || Name.Equals(site.Name, StringComparison.OrdinalIgnoreCase);
            // SiteId is nullable, so an omitted id means no id filter. With Name "Default" and
            // SiteId 2, a site must match both, because the two results are and-ed.
            var passesSiteIdFilter = !SiteId.HasValue || site.Id == SiteId.Value;
            return passesNameFilter && passesSiteIdFilter;
        }
    }
}
