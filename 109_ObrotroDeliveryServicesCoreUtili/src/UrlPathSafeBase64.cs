using System;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Base64 that can stand in a URL path segment: '-' for '+', '_' for '/' and no padding.
    /// </summary>
    public static class UrlPathSafeBase64
    {
        public static string FromBytes(byte[] data)
        {
            return data.ToWebsafeBase64();
        }

        /// <summary>
        /// Decodes <see cref="FromBytes"/> output; null for null or for text that is not such an encoding.
        /// </summary>
        public static byte[] ToBytes(string encoded)
        {
            if (encoded == null)
                return null;
            try
            {
                return encoded.FromWebsafeBase64();
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
