namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    using System;
    using System.Linq;

    using Microsoft.Web.Administration;

    public static class SiteExtensions
    {
        /// <summary>
        /// Indicates whether the site is running i.e. not stopped.
        /// </summary>
        /// <param name="site">
        /// The site.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool IsRunning(this Site site)
        {
            // A stopped or stopping site still counts as running if it is set to start with the
            // server. Sites without HTTP or HTTPS bindings never count.
            return IsWebSite(site)
                   && (site.State == ObjectState.Started || site.State == ObjectState.Starting
                       || ((site.State == ObjectState.Stopped || site.State == ObjectState.Stopping)
                           && site.ServerAutoStart));
        }

        /// <summary>
        /// Indicates whether the site is a web site, i.e. has http bindings.
        /// </summary>
        /// <param name="site">
        /// The site.
        /// </param>
        /// <returns>
        /// True if it is a web site.
        /// </returns>
        public static bool IsWebSite(this Site site)
        {
            // Only http and https bindings make a site a web site. A site with, for example, only
            // net.tcp bindings does not.
            return site.Bindings.Any(HttpBinding());
        }

        /// <summary>
        /// Gets a function to obtain whether the binding is HTTP.
        /// </summary>
        /// <returns>
        /// The function to evaluate.
        /// </returns>
        private static Func<Binding, bool> HttpBinding()
        {
            // The comparison is ordinal and case-sensitive, so the protocol must be the lower-case
            // "http" or "https".
            return binding => binding.Protocol.Equals(Uri.UriSchemeHttps, StringComparison.Ordinal)
                              || binding.Protocol.Equals(Uri.UriSchemeHttp, StringComparison.Ordinal);
        }
    }
}
