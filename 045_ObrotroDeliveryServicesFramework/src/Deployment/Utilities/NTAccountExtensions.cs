using System.Security.Principal;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities
{
    /// <summary>
    /// Well-known accounts, by SID so that they resolve whatever the system's language.
    /// </summary>
    public static class NTAccountExtensions
    {
        public static IdentityReference LocalAdministratorsGroup
        {
            get { return new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null); }
        }

        /// <summary>
        /// Throws IdentityNotMappedException when the account does not resolve to a SID.
        /// </summary>
        public static void Verify(this NTAccount account)
        {
            account.Translate(typeof(SecurityIdentifier));
        }
    }
}
