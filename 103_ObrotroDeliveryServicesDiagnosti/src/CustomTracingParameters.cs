/*
 * Holds the names of the configuration attributes read by the circular and cloud trace listeners.
 * GetParameters collects the value of every public property by reflection, and both listeners
 * return that list from GetSupportedAttributes. Adding a property here therefore also makes its
 * name an accepted attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Obrotro.DeliveryServices.Diagnostics
{
    internal static class CustomTracingParameters
    {
        #region Ouput File Parameters

        public static string MaxFileSizeAttributeName
        {
            get { return "maxFileSizeKB"; }
        }

        public static string FileCountAttributeName
        {
            get { return "fileCount"; }
        }
        #endregion

        #region Cloud Parameters

        public static string HostBaseUrlAttributeName
        {
            get { return "hostBaseUrl"; }
        }

        public static string ServiceTypeAttributeName
        {
            get { return "serviceType"; }
        }

        public static string SiteIdAttributeName
        {
            get { return "siteId"; }
        }

        public static string EndPointUrlAttributeName
        {
            get { return "endPointUrl"; }
        }

        public static string CloudProviderAttributeName
        {
            get { return "cloudProvider"; }
        }

        public static string AuthTokenAttributeName
        {
            get { return "authToken"; }
        }

        public static string FlushIntervalAttributeName
        {
            get { return "flushInterval"; }
        }

        public static string TracesPerRequestAttributeName
        {
            get { return "tracesPerRequest"; }
        }

        #endregion

        #region Utility method

        public static string[] GetParameters()
        {
            var consoleOutputParameters = new List<string>();
            // GetValue(null, null) only works for static properties, so every property added here
            // must be static and return a non-null string.
            foreach (var member in typeof(CustomTracingParameters).GetProperties())
            {
                consoleOutputParameters.Add(member.GetValue(null, null).ToString());
            }

            return consoleOutputParameters.ToArray();
        }

        #endregion
    }
}
