/*
 * Reads the text captured by a named group of a regex match, either every capture or only the
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class RegexExtensions
    {
        public static List<string> GetGroupValues(this Match match, string groupName)
        {
            System.Text.RegularExpressions.Group matchGroup = match.Groups[groupName];
            // An unknown group name yields a group with no captures, so null comes back rather
            // than an empty list.
            return (matchGroup == null || matchGroup.Captures.Count == 0)
                ? null
                : matchGroup.Captures.Cast<Capture>().Select(capture => capture.Value).ToList();
        }

        public static string GetGroupValue(this Match match, string groupName)
        {
            System.Text.RegularExpressions.Group matchGroup = match.Groups[groupName];
            return (matchGroup == null || matchGroup.Captures.Count == 0)
                ? null
                : matchGroup.Captures.Cast<Capture>().Select(capture => capture.Value).FirstOrDefault();
        }
    }
}
