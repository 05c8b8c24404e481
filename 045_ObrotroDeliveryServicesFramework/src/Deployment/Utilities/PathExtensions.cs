using System;
using System.IO;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities
{
    public static class PathExtensions
    {
        /// <summary>
        /// True for a rooted path on a local drive, such as C:\Data or /var/data; false for
        /// relative, UNC and malformed paths.
        /// </summary>
        public static bool IsFullLocalPath(this string path)
        {
            try
            {
                return Path.IsPathRooted(path) && !new Uri(Path.GetFullPath(path)).IsUnc;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }
    }
}
