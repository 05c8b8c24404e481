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
        /// The name a Windows service is installed under to run as Network Service.
        /// </summary>
        public const string NetworkServiceName = @"NT AUTHORITY\NetworkService";

        /// <summary>
        /// The Network Service account, translated from its SID.
        /// </summary>
        public static NTAccount NetworkService
        {
            get { return (NTAccount)new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null).Translate(typeof(NTAccount)); }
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
