// Stand-in for the setup engine's string lookup (Obrotro.Cxmi.Common): reads the setup's texts
// from Strings.resx beside this file and formats them with the caller's arguments.
using System.Globalization;
using System.Resources;

namespace Obrotro.Cxmi.Common
{
    public static partial class CxmiResourceManager
    {
        private static readonly ResourceManager Strings =
            new ResourceManager("Obrotro.Cxmi.Common.Strings", typeof(CxmiResourceManager).Assembly);

        /// <summary>
        /// Returns the text stored under the key, formatted with the arguments; an unknown key
        /// comes back as the key itself.
        /// </summary>
        public static string GetString(string key, params object[] args)
        {
            var text = Strings.GetString(key, CultureInfo.CurrentUICulture) ?? key;
            return args == null || args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
        }
    }
}
