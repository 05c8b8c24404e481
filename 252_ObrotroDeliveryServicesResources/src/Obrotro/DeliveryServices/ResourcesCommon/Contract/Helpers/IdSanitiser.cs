/*
 * Encodes an id as URL-path-safe Base64 of its UTF-8 bytes, and GetRawId decodes that form back to
 * the original string.
 */
using System;
using System.Text;


namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers
{
    public static class IdSanitiser
    {
        private static readonly Encoding Encoding = new UTF8Encoding(false);

        public static string GetSanitisedId(string rawId)
        {
            if (rawId == null)
            {
                throw new ArgumentNullException("rawId");
            }
            return CoreUtilities.UrlPathSafeBase64.FromBytes(Encoding.GetBytes(rawId));
        }

        public static string GetRawId(string sanitisedId)
        {
            byte[] rawIdBytes = CoreUtilities.UrlPathSafeBase64.ToBytes(sanitisedId);

            // A null result from ToBytes gives null rather than a decoded string, whereas
            // GetSanitisedId throws on null input.
            return rawIdBytes == null ? null : Encoding.GetString(rawIdBytes);
        }
    }
}
