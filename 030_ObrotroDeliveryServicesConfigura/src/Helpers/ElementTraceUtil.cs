/*
 * Builds a readable description of a configuration element for trace and error text. It gives the
 * type, line number and source file from ElementInformation, a fixed placeholder for null, and the
 * element's ToString text when ElementInformation is null.
 */
using System;
using System.Configuration;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Stores a set of methods related to configuration.
    /// </summary>
    public static class ElementTraceUtil
    {
        [Localizable(false)]
        public static string ElementDescription(ConfigurationElement element)
        {
            if (element == null) return "<NULL>";

            ElementInformation info = element.ElementInformation;
            if (info == null) return String.Format("ConfigurationElement: '{0}'", element);

            return String.Format(
                "ConfigurationElement of type '{0}' at line {1} of '{2}'",
                info.Type.FullName,
                info.LineNumber,
                info.Source);
        }
    }
}
