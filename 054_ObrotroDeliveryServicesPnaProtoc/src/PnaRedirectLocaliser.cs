using Obrotro.DeliveryServices.PnaProtocol.Redirect.Properties;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect
{
    /// <summary>
    /// Localizes messages for the PnaRedirect module
    /// </summary>
    public static class PnaRedirectLocaliser
    {
        /// <summary>
        /// Gets error-message when missing config-URL is encountered
        /// </summary>
        /// <returns>Error message</returns>
        public static string GetMissingConfigUrlMessage()
        {
            // Text comes from the assembly's resources, so it follows the current UI culture where
            // a translated resource exists.
            return Resources.MissingConfigRedirectUrl;
        }

        /// <summary>
        /// Gets error message when invalid section is encountered
        /// </summary>
        /// <param name="sectionName">Section's name whose value is invalid</param>
        /// <returns>Error message</returns>
        public static string GetInvalidSectionMessage(string sectionName)
        {
            // A null section name is shown as "?" so the message can still be formatted and
            // logged.
            return string.Format(Resources.InvalidSection, sectionName ?? "?");
        }
    }
}
