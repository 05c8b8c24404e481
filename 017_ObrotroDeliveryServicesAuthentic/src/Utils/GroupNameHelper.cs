using System;
using System.Linq;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils
{
   public static class GroupNameHelper
    {
        /// <summary>
        /// Take an array of DNs and extract the cannonical name of them and convert them into a single string of comma
        /// seperated "CN" strings. The list is sorted - se GetShortNameGroupsArray for details. For example:

        /// Given: 
        /// CN=Group2,OU=Groups,DC=corp,DC=example
        /// CN=Group3,OU=Groups,DC=corp,DC=example
 
        /// This would return "Group2,Group3"
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        public static string ConvertDNsToCommaSeperatedCNList(string[] groups)
        {
            // A null input gives an empty string, not null.
            if (groups == null) return "";

            // Returns sorted names with duplicates removed case-insensitively. For example,
            // "Admins" and "admins" collapse into one entry, and the casing seen first after the
            // first sort is kept.
            string[] arrays = GetSortedShortNameGroupsArray(groups);
            return String.Join<string>(",", arrays);
        }

        public static string[] ConvertDNsToSortedCNList(string[] groups)
        {
            if (groups == null) return new String[0];

            return GetSortedShortNameGroupsArray(groups);
        }

        private static string[] GetSortedShortNameGroupsArray(string[] groups)
        {
            string[] shortNames = ConvertToShortNames(groups);
            // 3 - Sort the array alphabetically (invariant culture).
            Array.Sort<String>(shortNames, StringComparer.InvariantCulture);

            // 4 - Make the items unique.
            var uniqueItems = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (var item in shortNames)
            {
                uniqueItems.Add(item);
            }

            // 5 - So we could return the HashSet as an IEnumberable<String>, but care has been taken
            //     to work with string[] arrays so we'll just convert the result into a string array :-).
            var unuiqueShortNamesArray = uniqueItems.ToArray();

            // 6 - Sort by Invariant culture rules only - because the names are essentially case-insensitive!
            Array.Sort<String>(unuiqueShortNamesArray, StringComparer.InvariantCulture);

            return unuiqueShortNamesArray;
            
        }
        

        /// <summary>
        /// Get the cannonical short name for the specified group. Handles null-ness and failure
        ///to find the short name by returning null.
        ///</summary>
        /// <param name="group">Group, expected in DN format.</param>
        ///<returns>The canonical short name (CN) for the group.</returns>
        private static string GetCommonNameFromDN(string group)
        {
            if (group == null) return null;

            // This finds the first "CN=", in any case. For "CN=Group2,OU=Groups,DC=corp" it
            // returns "Group2".
            var posLastCN = group.IndexOf("CN=", StringComparison.InvariantCultureIgnoreCase);
           

            if (posLastCN >= 0)
            {
                string cn = group.Substring(posLastCN + ("CN=".Length));

                var indexOfSlash = cn.IndexOf(",", StringComparison.InvariantCultureIgnoreCase);
                // With no comma, the rest of the string is the name. For example, "CN=Solo" gives
                // "Solo".
                if (indexOfSlash < 0) return cn;
                else
                {
                    return cn.Substring(0, indexOfSlash);
                }
            }

            // Entries with no "CN=" give null, and the caller drops them.
            return null;
        }

        /// <summary>
        /// Convert an array or DNs into an array of "CN" names. Names that cannot be
        /// converted will be ignored (if only unconvertable DNs exist, an empty array will
        /// be returned)
        /// </summary>
        /// <param name="DNs"></param>
        /// <returns></returns>
        private static string[] ConvertToShortNames(string[] DNs)
        {
            var result = new List<string>();
            foreach (var longname in DNs)
            {
                string shortName = GetCommonNameFromDN(longname);
                if (shortName != null) result.Add(shortName);
            }
            return result.ToArray();
        }
    }
}
