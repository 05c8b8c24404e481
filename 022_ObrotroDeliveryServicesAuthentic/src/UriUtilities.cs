using System;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration
{
    /// <summary>
    /// Helper class for converting between URI type and string.
    /// </summary>
    public static class UriUtilities
    {
        /// <summary>
        /// Converts a string to a URI type.
        /// </summary>
        /// <param name="uriString">The string to convert.</param>
        /// <returns>The converted URI or null</returns>
        public static Uri ToUri(string uriString)
        {
            // An empty or null string yields null instead of throwing. Any other string must be an
            // absolute URI, or the Uri constructor throws UriFormatException.
            return !String.IsNullOrEmpty(uriString) ? new Uri(uriString) : null;
        }

        /// <summary>
        /// Converts a URI to a string.
        /// </summary>
        /// <param name="uri">The URI to convert.</param>
        /// <returns>Empty string if URI is null, otherwise the string version of the URI</returns>
        public static string FromUri(Uri uri)
        {
            // This is the inverse of ToUri: a null URI becomes the empty string, so a round trip
            // maps null to "" and back to null.
            return uri != null ? uri.ToString() : String.Empty;
        }
    }
}
