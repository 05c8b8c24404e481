/*
 * Validates virtual paths for IIS lookups, returning false rather than throwing on any bad input.
 */
namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    public static class ValidationExtensions
    {
        public static readonly char[] ILLEGAL_PATH_CHARACTERS =
            new[] {'\\', '?', ';', ':', '@', '&', '=', '+', '$', ',', '|', '"', '<', '>', '*'};

        /// <summary>
        /// Passes only non-empty paths that avoid every listed character, start with a slash, end
        /// without one unless the path is just /, and contain no //: /store/app passes, while
        /// /store/, store, /a//b and /shop?x fail.
        /// </summary>
        public static bool IsWellFormedVirtualPath(this string virtualPath)
        {
            if (string.IsNullOrEmpty(virtualPath))
            {
                return false;
            }

            if (virtualPath.IndexOfAny(ILLEGAL_PATH_CHARACTERS) >= 0)
            {
                return false;
            }

            if (!virtualPath.StartsWith("/"))
            {
                return false;
            }

            if (virtualPath.EndsWith("/") && virtualPath.Length != 1)
            {
                return false;
            }

            if (virtualPath.Contains("//"))
            {
                return false;
            }

            return true;
        }
    }
}
