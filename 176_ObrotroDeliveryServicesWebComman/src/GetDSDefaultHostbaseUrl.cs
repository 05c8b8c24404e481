/*
 * A cmdlet that writes the suggested hostbase URI that HostbaseUtilities computes for an IIS site,
 * using site 1 when no SiteId was given.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Web.Helpers;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Web.Commands
{
    [Cmdlet(VerbsCommon.Get, "DSDefaultHostbaseUrl")]
    public class GetDSDefaultHostbaseUrl : PSCmdlet
    {
        private const string SitesNoun = "DSDefaultHostbaseUrl";

        [Parameter(Position = 0, Mandatory = false)]
        public long SiteId { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // SiteId is a long, so an unbound value reads as 0. Checking the bound parameters
                // tells an explicit 0 apart from an omitted id, and an omitted id falls back to
                // site 1.
                var url = ParameterIsPresent("SiteId")
                    ? HostbaseUtilities.GetSuggestedHostbaseUri(IisManagerFactory.Create(), SiteId)
                    : HostbaseUtilities.GetSuggestedHostbaseUri(IisManagerFactory.Create(), 1);
                WriteObject(url);
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        private bool ParameterIsPresent(string parameterName)
        {
            // The match ignores case, as PowerShell parameter names do.
            return MyInvocation.BoundParameters.Keys.Any(key => key.Equals(parameterName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
