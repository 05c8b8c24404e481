using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    /// <summary>
    /// Constants used by configuration code
    /// </summary>
    public static class PnaConfigViewConstants
    {
        /// <summary>
        /// Base URL to use in configuration
        /// </summary>
        public static readonly string StoreBaseUrlId = "StoreBaseUrl";

        /// <summary>
        /// Current logon method
        /// </summary>
        public static readonly string LogonMethodId = "LogonMethod";

        /// <summary>
        /// Is Kerberos enabled
        /// </summary>
        public static readonly string EnableKerberosId = "EnableKerberos";

        /// <summary>
        /// The change password URL (for logon method <see cref="LogonMethodValue.UsernamePassword"/>)
        /// </summary>
        public static readonly string ChangePasswordUrlId = "ChangePasswordUrl";

        /// <summary>
        /// Indicate is password change is allowed.
        /// </summary>
        public static readonly string ChangePasswordAllowedId = "ChangePasswordAllowed";

        /// <summary>
        /// The change password method
        /// </summary>
        public static readonly string ChangePasswordMethodId = "ChangePasswordMethod";
    }
}
