using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Obrotro.StoreFrontConfiguration
{
    /// <summary>
    /// Conversion and formatting helpers shared by the config objects.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        ///     Converts an "on"/"off" string to true/false boolean value
        /// </summary>
        /// <param name="configValue">Current configuration value of the setting</param>
        /// <returns>The corresponding boolean value to the configuration setting</returns>
        public static bool OnOffToBool(string configValue)
        {
            // Only "on", in any letter case, gives true. "off", "yes", "true" and "" all give
            // false. configValue must not be null.
            if (configValue.Equals("on", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Convert the provided boolean configuration value to an "on"/"off" string to be used by external consumers
        /// </summary>
        /// <param name="configValue">Current configuration value of the setting</param>
        /// <returns>The corresponding "on"/"off" string to the configuration setting</returns>
        public static string BoolToOnOff(bool configValue)
        {
            if (configValue)
            {
                return "on";
            }
            return "off";
        }

        /// <summary>
        ///     Returns a formatted string representation of all public properties of the object
        /// </summary>
        /// <param name="sourceObject">Object whose properties are to be formatted</param>
        /// <returns>String formatted with all public properties of the provided object</returns>
        public static string FormatPropertiesString(object sourceObject)
        {
            var properties = sourceObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList();
            // Names are padded to one past the longest, so with "Id" and "Name" every name is 5
            // characters wide before ": ". An object with no public instance properties makes Max
            // throw on the empty list.
            int longestPropertyNameLength = properties.Select(prop => prop.Name).Max(s => s.Length) + 1;
            var returnText = new StringBuilder();
            foreach (PropertyInfo property in properties)
            {
                returnText.Append(property.Name.PadRight(longestPropertyNameLength, ' '));
                returnText.Append(": ");
                // A null property value appends nothing after ": ".
                returnText.Append(property.GetValue(sourceObject, null));
                returnText.Append(Environment.NewLine);
            }
            return returnText.ToString()
                .TrimEnd('\r', '\n'); //This format string requires that the last carriage return is trimmed
        }

        /// <summary>
        ///     compares the service ref provided with siteId and virtualPath to see if they are equal
        /// </summary>
        /// <param name="siteId">site id of the service</param>
        /// <param name="virtualPath">virtual path of the service</param>
        /// <param name="serviceRef">service ref to compare to</param>
        /// <returns>true if they are "equal"; false if they're not</returns>
        public static bool ServiceRefMatch(long siteId, string virtualPath, string serviceRef)
        {
            // For example, site 1 with "/Obrotro/Store" gives "1__Obrotro_Store", which is
            // compared with serviceRef ignoring case.
            string siteAndPath = string.Format("{0}_{1}", siteId, virtualPath.Replace('/', '_'));
            return siteAndPath.Equals(serviceRef, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     Projects TimeSpans up to a Timespan containing X seconds, where x is equal to the total ticks.
        /// </summary>
        /// <param name="timespan">Timespan to conert</param>
        /// <returns>TimeSpan containing X seconds</returns>
        public static TimeSpan ProjectTicksToSeconds(this TimeSpan timespan)
        {
            // The components share the span's sign, so the sum is zero only for spans under one
            // millisecond. For example, 5 ticks become 5 seconds. Zero stays zero, and a
            // millisecond or more is returned unchanged.
            if ((timespan.Milliseconds + timespan.Seconds + timespan.Minutes + timespan.Hours + timespan.Days) == 0)
            {
                return new TimeSpan(0, 0, (int) timespan.Ticks);
            }

            return timespan;
        }
    }
}
