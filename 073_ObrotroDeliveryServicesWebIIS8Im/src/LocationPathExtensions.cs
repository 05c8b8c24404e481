namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    using System;

    /// <summary>
    /// Compares IIS location paths ("Site name/virtual/path").
    /// </summary>
    public static class LocationPathExtensions
    {
        /// <summary>
        /// True when path is locationPath itself or a location beneath it, ignoring case:
        /// "Default Web Site/App" contains "Default Web Site/App/Sub" but not "Default Web Site/Apps".
        /// </summary>
        public static bool ContainsLocation(this string locationPath, string path)
        {
            return path.Equals(locationPath, StringComparison.OrdinalIgnoreCase)
                   || path.StartsWith(locationPath.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase);
        }
    }
}
