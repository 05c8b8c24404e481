using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class PathUtilities
    {
        private static readonly char[] InvalidPathNameChars = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };

        /// <summary>
        /// True when the name can stand as one segment of a file or configuration path: not blank,
        /// no control characters or any of &lt; &gt; : " / \ | ? *.
        /// </summary>
        public static bool IsPathNameValid(string pathName)
        {
            if (string.IsNullOrEmpty(pathName) || pathName.Trim().Length == 0)
                return false;
            return !pathName.Any(c => char.IsControl(c) || InvalidPathNameChars.Contains(c));
        }
    }
}
