namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration
{
    using System;

    /// <summary>
    /// This class defines utilities for Oidc configuration.
    /// </summary>
    public static class UriUtilities
    {
        /// <summary>
        /// Converts this string to uri object.
        /// </summary>
        /// <param name="uriString">The uri string.</param>
        /// <returns>A uri object.</returns>
        public static Uri ToUri(this string uriString)
        {
            // Null or empty input gives null instead of an exception; a relative or malformed
            // string still throws from the Uri constructor.
            return !string.IsNullOrEmpty(uriString) ? new Uri(uriString) : null;
        }

        /// <summary>
        /// Converts this uri object to a string.
        /// </summary>
        /// <param name="uri">The uri to convert.</param>
        /// <returns>A string.</returns>
        public static string FromUri(this Uri uri)
        {
            // Null maps to an empty string, which ToUri turns back into null, so a missing address
            // round-trips.
            return uri != null ? uri.ToString() : string.Empty;
        }
    }
}
