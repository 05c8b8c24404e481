using System;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities
{
    /// <summary>
    /// Checks on the host base URL that the framework's sites are reached at.
    /// </summary>
    public static class HostbaseUtilities
    {
        /// <summary>
        /// An absolute http or https URL; anything else throws ArgumentOutOfRangeException.
        /// </summary>
        public static Uri ValidateHostBaseUrl(string hostbaseUrl)
        {
            Uri url;
            if (!Uri.TryCreate(hostbaseUrl, UriKind.Absolute, out url) ||
                (url.Scheme != Uri.UriSchemeHttp && url.Scheme != Uri.UriSchemeHttps))
            {
                throw new ArgumentOutOfRangeException("hostbaseUrl", hostbaseUrl, "The host base URL must be an absolute http or https URL.");
            }

            return url;
        }
    }
}
