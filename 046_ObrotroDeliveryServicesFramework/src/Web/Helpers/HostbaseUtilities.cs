using System;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Helpers
{
    public static class HostbaseUtilities
    {
        /// <summary>
        ///     Returns the suggested hostbase URL for the given site.
        ///     The preference order is https, http
        /// </summary>
        /// <param name="iisManager">
        ///     IIISManager to use for operation
        /// </param>
        /// <param name="siteId">
        ///     Site ID to look at
        /// </param>
        public static Uri GetSuggestedHostbaseUri(IIISManager iisManager, long siteId = 1)
        {
            // siteId defaults to 1; an unknown site throws WebSiteNotFoundException.
            IWebSite baseWebSite = iisManager.FindSite(siteId);

            if (baseWebSite == null)
            {
                throw new WebSiteNotFoundException(string.Format("Website {0} not found", siteId));
            }
            
            // if there is certificate on any of the sites places we look at having https
            var bindings = baseWebSite.Bindings;
            // A certificate on any binding makes https preferred, even when that binding is not
            // itself the https one.
            var httpsBinding = bindings.FirstOrDefault(b => b.Certificate != null);
            
            string suggestedUrl;
            if (httpsBinding != null)
            {
                suggestedUrl = GetSuggestedUrlFromHttpsBinding(iisManager, baseWebSite);
            }
            else
            {
                suggestedUrl = GetSuggestedUrlFromHttpBinding(iisManager, baseWebSite);
            }
            // The Uri constructor throws if the chosen BaseUrl is not an absolute URI.
            return new Uri(suggestedUrl);
        }

        private static string GetSuggestedUrlFromHttpBinding(IIISManager iisManager, IWebSite website)
        {
            // The protocol match ignores case, and the first http binding wins.
            var httpBinding = website.Bindings.FirstOrDefault(binding => binding.Protocol.Equals("http", StringComparison.OrdinalIgnoreCase));
            if (httpBinding == null)
            {
                // A site with no http binding throws rather than returning null.
                throw new Exception(string.Format("No HTTP binding on site with Id: {0}", website.Id));
            }
            return httpBinding.BaseUrl;
        }

        private static string GetSuggestedUrlFromHttpsBinding(IIISManager iisManager, IWebSite website)
        {
            var httpsBinding = website.Bindings.FirstOrDefault(binding => binding.Protocol.Equals("https", StringComparison.OrdinalIgnoreCase));

            if (httpsBinding != null)
            {
                return httpsBinding.BaseUrl;
            }

            // A certificate on a non-https binding ends up here, so the first http binding is used
            // instead.
            return GetSuggestedUrlFromHttpBinding(iisManager, website);
        }
    }
}
