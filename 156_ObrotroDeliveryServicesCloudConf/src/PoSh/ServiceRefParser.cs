/*
 * Splits a service reference string into an IIS site id, a virtual path and a store number.
 * ParseServiceRef runs three checks in order: the general layout, the numeric site id, then one of
 * the store-number layouts. It stops at the first failure and writes an error trace.
 * ParseStoreNumber wraps it and turns any failure into -1.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.PoSh
{
    public static class ServiceRefParser
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// The virtual path group keeps its leading underscore, so "1__Obrotro_Store2" gives site
        /// 1 and path "_Obrotro_Store2".
        /// </summary>
        private static readonly Regex ServiceRefPattern =
            new Regex(@"^(?'siteid'\d+)_(?'virtualpath'_.*)$");

        /// <summary>
        /// Two accepted store layouts: site 1 with the number as a suffix ("1__Obrotro_Store3"
        /// gives 3), or the number as the leading site id ("3__Obrotro_Store" gives 3).
        /// </summary>
        private static readonly Regex[] StoreNumberPatterns =
        {
            new Regex(@"^1__Obrotro_Store(?'storeno'\d+)$"),
            new Regex(@"^(?'storeno'\d+)__Obrotro_Store$")
        };

        public static int ParseStoreNumber(string serviceRef)
        {
            int iisSiteId;
            string virtualPath;
            int storeNumber;
            return ParseServiceRef(serviceRef, out iisSiteId, out virtualPath, out storeNumber)
                ? storeNumber
                : -1;
        }

        /// <summary>
        /// Outputs start at -1, null and -1 and are filled in as checks pass, so on a false result
        /// earlier outputs may already hold parsed values. For example, "2__Obrotro_Store5" sets
        /// site 2 and path "/Obrotro/Store5", but it matches neither store layout and returns
        /// false.
        /// </summary>
        public static bool ParseServiceRef(string serviceRef, out int iisSiteId, out string virtualPath, out int storeNumber)
        {
            iisSiteId = -1;
            virtualPath = null;
            storeNumber = -1;

            // A null or empty ref fails without the error trace that the other failures write.
            if (String.IsNullOrEmpty(serviceRef))
            {
                return false;
            }

            var serviceRefMatch = ServiceRefPattern.Match(serviceRef);
            if (!serviceRefMatch.Success)
            {
                Tracer.WriteError("Failed to parse service ref: '{0}'", serviceRef);
                return false;
            }

            // Digits that overflow an int fail TryParse here, so a very long site id is rejected
            // rather than wrapped.
            if (!int.TryParse(serviceRefMatch.GetGroupValue("siteid") ?? String.Empty, out iisSiteId))
            {
                Tracer.WriteError(
                    "Failed to parse service ref: '{0}' invalid siteid", serviceRef);
                return false;
            }
            // Underscores become slashes, so "_Obrotro_Store2" becomes "/Obrotro/Store2".
            virtualPath = (serviceRefMatch.GetGroupValue("virtualpath") ?? String.Empty).Replace('_', '/');

            // Layouts are tried in array order, and the first match wins.
            var storeMatch =
                StoreNumberPatterns.Select(regex => regex.Match(serviceRef)).FirstOrDefault(m => m.Success);
            if (storeMatch == null)
            {
                Tracer.WriteError("Failed to parse service ref: '{0}' invalid store number", serviceRef);
                return false;
            }
            var storeNumberString = storeMatch.GetGroupValue("storeno") ?? String.Empty;
            if (!int.TryParse(
                storeNumberString, out storeNumber))
            {
                Tracer.WriteError(
                    "Failed to parse service ref: '{0}' invalid store number: {1}", serviceRef, storeNumberString);
                return false;
            }

            return true;
        }
    }
}
