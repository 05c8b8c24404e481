using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Extensions
{
    /// <summary>
    /// Turns the SDK's authentication services into the console's authentication summaries; the
    /// protocols are filled in by the business layer.
    /// </summary>
    public static class AuthenticationServiceExtension
    {
        public static AuthenticationSiteSummary ToAuthenticationSummary(this AuthenticationService authService)
        {
            if (authService == null)
            {
                return null;
            }

            string useHttps;
            authService.FeatureData.TryGetValue("UseHttps", out useHttps);
            var hostBaseUrl = authService.Routing != null ? authService.Routing.HostbaseUrl : null;
            return new AuthenticationSiteSummary
            {
                Url = hostBaseUrl != null ? new Uri(hostBaseUrl, authService.VirtualPath).AbsoluteUri : null,
                UseHttps = !string.IsNullOrEmpty(useHttps) && bool.Parse(useHttps),
                ServiceTokenIssuerUrl = authService.TokenIssuerUrl,
                IISSiteDetails = new IISSiteDetails
                {
                    Id = authService.SiteId,
                    VirtualPath = authService.VirtualPath,
                    FriendlyName = authService.FriendlyName
                }
            };
        }

        public static IEnumerable<AuthenticationSiteSummary> ToAuthenticationSummary(this IEnumerable<AuthenticationService> authServices)
        {
            return authServices.Select(ToAuthenticationSummary).Where(summary => summary != null);
        }
    }
}
